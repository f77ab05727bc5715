/*
 * A WPF user control for message-box dialogs, exported through MEF as a non-shared part, so each
 * import receives its own instance. At construction its flow direction follows whether the current
 * culture reads right to left. ShowDialog resets the stored result and returns it, a button click
 * sets that result to true, and Close and Hide re-enable the parent element passed to SetParent. A
 * static helper finds the first visual descendant of a requested type.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;
using System.Waf.Applications;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Applications.Views;

namespace LannoLia.DraraZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for MessageBoxView.xaml
    /// </summary>
    [Export(typeof(IMessageBoxShellView)), PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class MessageBoxView : UserControl, IMessageBoxShellView, IDialogView, IView
    {
        private ManualResetEvent mre;
        private MessageBoxShellViewModel ViewModel
        {
            get { return DataContext as MessageBoxShellViewModel; }
        }

        private bool? DResult = false;

        private UIElement _parent;

        public MessageBoxView()
        {
            Visibility = Visibility.Visible;
            // Set before InitializeComponent so content loaded from XAML inherits the culture's
            // direction; an Arabic culture, for instance, yields RightToLeft.
            FlowDirection = System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft
                                ? FlowDirection.RightToLeft
                                : FlowDirection.LeftToRight;
            InitializeComponent();
            mre = new ManualResetEvent(false);
        }

        public void SetParent(UIElement parent)
        {
            _parent = parent;
        }

        public bool? ShowDialog()
        {
            DResult = false;
            _hideRequest = false;
            return DResult;
        }

        bool _hideRequest = false;
        public void Close()
        {
            _hideRequest = true;
            // Dereferences _parent directly, so SetParent must come before Close or Hide.
            _parent.IsEnabled = true;
        }

        public void Hide()
        {
            _hideRequest = true;
            _parent.IsEnabled = true;
        }

        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Records a positive result; the next ShowDialog call resets it to false.
            DResult = true;
        }

        /// <summary>
        /// Depth-first search: each child is tested, then searched recursively before its next
        /// sibling, so the first match in that order is returned; null depObj or no match gives
        /// null.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }

                    T childItem = FindVisualChild<T>(child);
                    if (childItem != null) return childItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Explicit IView member that forwards to the control's own DataContext, which the
        /// ViewModel property reads.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        static Action EmptyDelegate = delegate() { };
    }
}
