/*
 * Implements IInitializationWindowView as a user control that MEF exports under that interface. It
 * follows the same parent and flag pattern as the other views: SetParent stores an element, Close
 * and Hide re-enable it, and ShowDialog resets the flags and returns false. It also looks up
 * resource strings and formats them in the language from settings.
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
    ///     Interaction logic for InitializationWindowView.xaml
    /// </summary>
    [Export(typeof(IInitializationWindowView))]
    public partial class InitializationWindowView : UserControl, IInitializationWindowView
    {
        private static Action EmptyDelegate = delegate () { };
        private UIElement _parent;

        private bool _hideRequest = false;
        private Boolean? DResult = false;


        /// <summary>
        ///     Initializes a new instance of the <see cref="InitializationWindowView" /> class.
        /// </summary>
        public InitializationWindowView()
        {
            InitializeComponent();
        }

        public String GetResourceStringByName(String resourceName, params object[] args)
        {
            String localericString = string.Empty;

            // Sets the thread's UI culture from Settings.Default.Language.Name. A name that
            // CultureInfo does not recognize throws CultureNotFoundException before any lookup
            // happens.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Applications.Properties.Settings.Default.Language.Name);

            // Placeholders in the resource text are filled from args in order. If a template holds
            // more placeholders than args supplies, String.Format throws FormatException.
            localericString = String.Format(Properties.Resources.ResourceManager.GetString(resourceName, System.Threading.Thread.CurrentThread.CurrentUICulture), args);

            return localericString;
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
            // _parent must already be set through SetParent. Otherwise this line throws.
            _parent.IsEnabled = true;
        }
        public void Hide()
        {
            _hideRequest = true;
            _parent.IsEnabled = true;
        }
    }
}
