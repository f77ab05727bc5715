/*
 * Code-behind for an exported user control that serves as a duplicate-media dialog hosted inside a
 * parent element rather than a separate window. The host passes that element through SetParent,
 * and Close and Hide re-enable it. The OK button records a true result before hiding.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using LannoLia.DraraZo.Applications.Properties;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Applications.Views;
using System.Diagnostics.CodeAnalysis;
using System;
using System.Waf.Applications;
using System.Windows.Media.Animation;
using System.Security.Cryptography;
using System.Web;
using System.Drawing;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;

namespace LannoLia.DraraZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for MediaDuplicateView.xaml
    /// </summary>
    [Export(typeof(IMediaDuplicateView))]
    public partial class MediaDuplicateView : UserControl, IMediaDuplicateView
    {
        private static System.Action EmptyDelegate = delegate () { };

        /// <summary>
        /// Element that Close and Hide re-enable; it must be supplied through SetParent before
        /// either is called, because both dereference it.
        /// </summary>
        private UIElement _parent;
        private Nullable<bool> DResult = false;
        private bool _hideRequest = false;

        [ImportingConstructor]
        public MediaDuplicateView()
        {
            InitializeComponent();
        }

        public void SetParent(UIElement parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Resets the result and the hide flag, then returns the result straight away, so the value
        /// returned is false.
        /// </summary>
        public Nullable<bool> ShowDialog()
        {
            DResult = false;
            _hideRequest = false;
            return DResult;
        }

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

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DResult = true;
            Hide();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Selecting everything and then dropping the first selected entry leaves all but one
            // item selected, so with three items two stay selected; the count check skips the
            // removal when the list is empty.
            ListBoxDuplicate.SelectAll();
            if (ListBoxDuplicate.SelectedItems.Count > 0)
                ListBoxDuplicate.SelectedItems.RemoveAt(0);
        }
    }
}
