/*
 * Code-behind for an exported user control acting as a media-export dialog inside a parent
 * element, with the same parent, result and hide handling as the duplicate view. It also looks up
 * localized, formatted text from the presentation resources. That lookup uses the language held in
 * the application settings.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Applications.Views;
using System.Diagnostics.CodeAnalysis;
using System;
using System.Waf.Applications;
using System.Threading;
using System.Globalization;
using System.Text;
using System.Windows.Media.Animation;
using System.Security.Cryptography;
using System.Web;
using LannoLia.DraraZo.Applications.Properties;
using LannoLia.DraraZo.Presentation.Properties;
using System.Drawing;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;

namespace LannoLia.DraraZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for MediaExportView.xaml
    /// </summary>
    [Export(typeof(IMediaExportView))]
    public partial class MediaExportView : UserControl, IMediaExportView
    {
        private static System.Action EmptyDelegate = delegate () { };

        /// <summary>
        /// Element that Close and Hide re-enable; SetParent must have supplied it before either
        /// runs.
        /// </summary>
        private UIElement _parent;
        private Nullable<bool> DResult = false;
        private bool _hideRequest = false;

        [ImportingConstructor]
        public MediaExportView()
        {
            InitializeComponent();
        }

        public void SetParent(UIElement parent)
        {
            _parent = parent;
        }

        public Nullable<bool> ShowDialog()
        {
            // Clears the result and the hide flag, then returns the result unchanged, which is
            // false.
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

        /// <summary>
        /// Returns the named resource text for the configured language, with args substituted into
        /// its placeholders.
        /// </summary>
        public string GetResourceStringByName(string resourceName, params object[] args)
        {

            string returnString = string.Empty;
            // Switches the calling thread's UI culture to the configured language, and that change
            // outlasts this call; the lookup below reads CurrentUICulture.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(LannoLia.DraraZo.Applications.Properties.Settings.Default.Language.Name);
            // A resource text "{0} items" with args 3 yields "3 items"; an unknown name makes
            // GetString return null, and string.Format then throws ArgumentNullException.
            returnString = string.Format(LannoLia.DraraZo.Presentation.Properties.Resources.ResourceManager.GetString(resourceName, System.Globalization.CultureInfo.CurrentUICulture), args);

            return returnString;
        }
    }
}
