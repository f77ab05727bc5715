/*
 * A WPF window exported through MEF as IAutoUpdaterView shows release notes and localized text for
 * the auto-updater. When the window loads, it navigates its ReleaseNotesPage to the static
 * change-log URL held by AutoUpdaterViewModel. The interface's show, hide, close, event and
 * DataContext members are implemented explicitly and forward straight to the Window's own members.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Applications.Views;
using LannoLia.DraraZo.Applications.Properties;
using LannoLia.DraraZo.Presentation.Properties;

namespace LannoLia.DraraZo.Presentation.Views
{
    [Export(typeof(IAutoUpdaterView))]
    public partial class AutoUpdaterWindow : Window, IAutoUpdaterView
    {
        private AutoUpdaterViewModel ViewModel
        {
            // The as-cast yields null when DataContext is unset or holds another type.
            get { return DataContext as AutoUpdaterViewModel; }
        }

        public AutoUpdaterWindow()
        {
            this.InitializeComponent();
        }

        public bool IsMaximized
        {
            get { return this.WindowState == System.Windows.WindowState.Maximized; }
            set
            {
                // True always maximizes; false restores to Normal only from Maximized, so a
                // minimized window stays minimized.
                if (value)
                {
                    this.WindowState = System.Windows.WindowState.Maximized;
                }
                else if (this.WindowState == System.Windows.WindowState.Maximized)
                {
                    this.WindowState = System.Windows.WindowState.Normal;
                }
            }
        }
        
        #region Resources
        public void RefreshReleaseNotesBrowser()
        {
            try
            {
                // An empty or null URL skips navigation, and any exception from Navigate is
                // swallowed, leaving the page as it was.
                if (!String.IsNullOrEmpty(AutoUpdaterViewModel.ChangeLogURL))
                    this.ReleaseNotesPage.Navigate(AutoUpdaterViewModel.ChangeLogURL);
            }
            catch (Exception) { }
        }

        public string GetResourceStringByName(string resourceName, params object[] args)
        {
            string translation = string.Empty;
            // This sets the calling thread's UI culture from the language setting, which also
            // affects later culture-sensitive work on that thread.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Applications.Properties.Settings.Default.Language.Name);
            // The resource text is the format string, and args fill its numbered placeholders.
            translation = string.Format(Presentation.Properties.Resources.ResourceManager.GetString(resourceName, System.Globalization.CultureInfo.CurrentUICulture), args);
            return translation;
        }
        #endregion
        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshReleaseNotesBrowser();
        }

        /// <summary>
        /// These explicit implementations forward each interface call to the matching Window
        /// method.
        /// </summary>
        void IAutoUpdaterView.Show() => this.Show();
        void IAutoUpdaterView.Hide() => this.Hide();
        void IAutoUpdaterView.Close() => this.Close();
        /// <summary>
        /// Handlers go straight onto the Window's own events, so removal must use the same
        /// delegate.
        /// </summary>
        event CancelEventHandler IAutoUpdaterView.Closing
        {
            add { this.Closing += value; }
            remove { this.Closing -= value; }
        }
        event EventHandler IAutoUpdaterView.Closed
        {
            add { this.Closed += value; }
            remove { this.Closed -= value; }
        }
        /// <summary>
        /// This is the DataContext that the ViewModel property casts.
        /// </summary>
        object System.Waf.Applications.IView.DataContext
        {
            get => this.DataContext;
            set => this.DataContext = value;
        }
    }
}
