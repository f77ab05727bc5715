/*
 * Implements IFacebookView as a user control that MEF exports under that interface. It keeps a
 * parent element, and Close and Hide set that element's IsEnabled back to true. SetParent must run
 * before Close or Hide, because both read _parent without a null check. ShowDialog only resets the
 * result and hide flags and returns false.
 */
using System;
using System.ComponentModel.Composition;
using System.Waf.Applications;
using System.Windows;
using System.Windows.Controls;
using LannoLia.DraraZo.Applications.Views;

namespace LannoLia.DraraZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for FacebookView.xaml
    /// </summary>
    [Export(typeof(IFacebookView))]
    public partial class FacebookView : UserControl, IFacebookView
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="FacebookView" /> class.
        /// </summary>
        public FacebookView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Element that Close and Hide re-enable. It stays null until SetParent is called.
        /// </summary>
        private UIElement _parent;
        private Boolean? DResult = false;
        private bool _hideRequest;

        public void SetParent(UIElement parent)
        {
            _parent = parent;
        }

        public Boolean? ShowDialog()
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
    }
}
