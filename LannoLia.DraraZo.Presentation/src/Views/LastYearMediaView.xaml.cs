/*
 * Implements ILastYearView as a user control that MEF exports under that interface. Its parent and
 * flag handling matches the other views, with two differences. Close skips re-enabling when no
 * parent has been set, while Hide still needs one. The OK click sets the result to true and then
 * closes. A separate helper formats localized resource strings in the language chosen in settings.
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
    ///     Interaction logic for LastYearMediaView.xaml
    /// </summary>
    [Export(typeof(ILastYearView))]
    public partial class LastYearMediaView : UserControl, ILastYearView
    {
        private static Action EmptyDelegate = delegate () { };
        private UIElement _parent;
        private bool _hideRequest = false;
        private Boolean? DResult = false;

        /// <summary>
        ///     Initializes a new instance of the <see cref="LastYearMediaView" /> class.
        /// </summary>
        public LastYearMediaView()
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

        public void Close()
        {
            _hideRequest = true;
            // This guard lets Close run before SetParent. Hide has no such check and throws in
            // that case.
            if (_parent != null)
                _parent.IsEnabled = true;
        }

        public void Hide()
        {
            _hideRequest = true;
            _parent.IsEnabled = true;
        }
        /// <summary>
        /// Sets DResult to true before Close. No member reads it afterward, and the next ShowDialog
        /// resets it to false.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DResult = true;
            Close();
        }
        public String GetResourceStringByName(String resourceName, params object[] args)
        {
            String localericString = string.Empty;

            // Sets the thread's UI culture to the configured language, so the resource lookup on
            // the next line uses it.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Applications.Properties.Settings.Default.Language.Name);

            localericString = String.Format(Properties.Resources.ResourceManager.GetString(resourceName, System.Threading.Thread.CurrentThread.CurrentUICulture), args);

            return localericString;
        }
    }
}
