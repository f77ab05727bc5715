/*
 * A WPF user control that serves as the activation dialog and is exported through MEF under the
 * activation-dialog view interface. Hyperlink handlers move the view model between two steps by
 * setting its CurrentStep, or open external pages with the system's default handler. Close and
 * Hide re-enable the parent element given to SetParent, so SetParent must be called first. It also
 * formats localized strings from the presentation resources in the configured language.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Waf.Applications;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using LannoLia.DraraZo.Applications.Properties;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Applications.Views;

namespace LannoLia.DraraZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ActivationDialogView.xaml
    /// </summary>
    [Export(typeof(IActivationDialogView))] 
    public partial class ActivationDialogView : UserControl, IActivationDialogView, IDialogView, IView
    {
        private ActivationDialogViewModel ViewModel
        {
            // Yields null when DataContext is unset or of another type, which is why every handler
            // checks it before use.
            get { return DataContext as ActivationDialogViewModel; }
        }

        private bool? DResult = false;

        private UIElement _parent;

        public ActivationDialogView()
        {
            InitializeComponent();
        }

        public void SetParent(UIElement parent)
        {
            _parent = parent;
        }

        public bool? ShowDialog()
        {
            // Resets the result and hide flag, then returns the reset result, false, at once
            // without waiting for input.
            DResult = false;
            _hideRequest = false;
            return DResult;
        }

        bool _hideRequest = false;
        public void Close()
        {
            _hideRequest = true;
            // Dereferences _parent directly, so SetParent must have been called before Close or
            // Hide.
            _parent.IsEnabled = true;
        }

        public void Hide()
        {
            _hideRequest = true;
            _parent.IsEnabled = true;
        }

        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link's absolute URI with the default handler; marking the event handled
            // keeps the hyperlink from navigating itself.
            System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void GoToStep2(object sender, RequestNavigateEventArgs e)
        {
            if(ViewModel != null)
            {
                // Step indices are zero-based, so the second step is CurrentStep 1 and the first
                // is 0.
                ViewModel.CurrentStep = 1;
            }
        }

        private void GoToStep1(object sender, RequestNavigateEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.CurrentStep = 0;
            }
        }

        private void UploadFromFacebookButton_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(new ProcessStartInfo("https://www.facebook.com/ExampleProductPage"));
            e.Handled = true;
        }

        public string GetResourceStringByName(string resourceName, params object[] args)
        {
            string str = string.Empty;
            // Switches the current thread's UI culture to the configured language before the
            // lookup, and the change stays on the thread afterwards.
            System.Threading.Thread.CurrentThread.CurrentUICulture =
                new System.Globalization.CultureInfo(Settings.Default.Language.Name);
            // The named resource is a format string filled with args; for example "{0} days left"
            // with args 3 gives "3 days left".
            str = string.Format(
                Presentation.Properties.Resources.ResourceManager.GetString(resourceName,
                                                      System.Globalization.CultureInfo.CurrentUICulture), args);
            return str;
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
