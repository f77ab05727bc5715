/*
 * Presents preferences as a user control that MEF supplies as a new IPreferencesView for each
 * import, and imitates a modal dialog by disabling a parent element instead of opening a window.
 * SetParent must be called before ShowDialog, Close or Hide, since each of them dereferences the
 * stored parent.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using LannoLia.DraraZo.Applications.Views;
using System.Waf.Foundation;
using System.Waf.Applications;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using LannoLia.DraraZo.Applications;
using System.Windows.Threading;

namespace LannoLia.DraraZo.Common.Presentation
{
    // This is a user control that implements the interface IPreferencesView.
    [Export(typeof(IPreferencesView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class Preferences : UserControl, IPreferencesView
    {
        private UIElement _parent;

        private static Action EmptyDelegate = () => { };

        public Preferences()
        {
            InitializeComponent();
        }

        public void SetParent(UIElement parent)
        {

            _parent = parent;
        }

        private Nullable<bool> DResult = false;

        private bool _hideRequest = false;


        /// <summary>
        /// Resets the result to false and disables the parent, then returns at once with that false
        /// value instead of waiting for the user.
        /// </summary>
        public Nullable<bool> ShowDialog()
        {
            DResult = false;

            _parent.IsEnabled = false;
            _hideRequest = false;

            return DResult;
        }

        /// <summary>
        /// Re-enables the parent so it accepts input again; Hide does the same.
        /// </summary>
        public void Close()
        {
            _hideRequest = true;
            _parent.IsEnabled = true;
        }

        public void Hide()
        {
            _hideRequest = true;
            _parent.IsEnabled = true;
        }

        void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DResult = true;
            Close();
        }

        private void FrameworkElement_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Re-applies the selection by position. If SelectedItem is third in Items,
            // SelectedIndex becomes 2. IndexOf yields -1 when the item is absent or null, which
            // clears the selection.
            if (sender != null && sender is ComboBox)(sender as ComboBox).SelectedIndex = (sender as ComboBox).Items.IndexOf((sender as ComboBox).SelectedItem);
        }

        private void ThemesComboBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            
                if(sender != null && sender is ComboBox) (sender as ComboBox).SelectedIndex = (sender as ComboBox).Items.IndexOf((sender as ComboBox).SelectedItem);
                
            
        }


        /// <summary>
        /// Explicit IView implementation forwards to the control's own DataContext.
        /// </summary>
        object IView.DataContext 
        {
            get
            {
                return DataContext;
            }
            set
            {
                DataContext = value;
            }
        }
    }
}
