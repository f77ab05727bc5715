/*
 * A view control exported through MEF as IUSBConnectView, whose one helper returns localized,
 * formatted text from the presentation resources in the configured language.
 */
namespace LannoLia.DraraZo.Presentation.Views
{
    using System.ComponentModel.Composition;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;
    using LannoLia.DraraZo.Applications.Properties;
    using LannoLia.DraraZo.Applications.Views;
    using LannoLia.DraraZo.Presentation.Properties;

    [Export(typeof(IUSBConnectView))]
    public partial class USBConnectView : UserControl, IUSBConnectView
    {

        public USBConnectView()
        {
            InitializeComponent();
        }

        public string GetResourceStringByName(string resourceName, params object[] args)
        {
            string message = string.Empty;

            // Sets the calling thread's UI culture, so the change lasts for later code on that
            // thread.
            System.Threading.Thread.CurrentThread.CurrentUICulture =
            new System.Globalization.CultureInfo(Applications.Properties.Settings.Default.Language.Name);
            message = Properties.Resources.ResourceManager.GetString(resourceName, System.Globalization.CultureInfo.CurrentUICulture);
            // Fills placeholders from args, e.g. "Port {0}" with "COM3" gives "Port COM3".
            message = string.Format(message, args);

            return message;
        }
    }
}
