/*
 * Implements IProgressMessageDialogView as a user control that MEF exports under that interface.
 * It stores a parent element through SetParent. Hide sets the hide flag and re-enables the parent,
 * but Close only sets the flag. ShowDialog clears both flags and returns false. The OK click
 * stores a true result and calls Close. Resource strings are formatted in the language from
 * settings.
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
    ///     Interaction logic for ProgressMessageDialogView.xaml
    /// </summary>
    [Export(typeof(IProgressMessageDialogView))]
    public partial class ProgressMessageDialogView : UserControl, IProgressMessageDialogView
    {
        private static Action EmptyDelegate = delegate () { };
        private UIElement _parent;
        private bool _hideRequest = false;
        private Boolean? DResult = false;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ProgressMessageDialogView" /> class.
        /// </summary>
        public ProgressMessageDialogView()
        {
            InitializeComponent();
        }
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
        /// <summary>
        /// Unlike Hide, Close never reads _parent, so it works before SetParent and leaves the
        /// parent's enabled state as it is.
        /// </summary>
        public void Close()
        {
            _hideRequest = true;
        }
        public void Hide()
        {
            // Hide both sets the flag and re-enables the parent, so it needs SetParent to have run
            // first.
            _hideRequest = true;
            _parent.IsEnabled = true;
        }

        /// <summary>
        /// Sets DResult to true, then calls Close. Because of that, this click leaves the parent's
        /// enabled state unchanged.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DResult = true;
            Close();
        }
        public String GetResourceStringByName(String resourceName, params object[] args)
        {
            String localericString = string.Empty;

            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Applications.Properties.Settings.Default.Language.Name);

            // The lookup uses the culture set on the line before. A missing resourceName gives a
            // null template, and String.Format then throws ArgumentNullException.
            localericString = String.Format(Properties.Resources.ResourceManager.GetString(resourceName, System.Threading.Thread.CurrentThread.CurrentUICulture), args);

            return localericString;
        }
    }
}
