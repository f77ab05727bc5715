/*
 * Implements IFlickrView as a user control that MEF exports under that interface. SetParent stores
 * an element, and Close and Hide set a hide flag and re-enable that element. ShowDialog resets
 * both flags and always returns false. GetResourceStringByName formats a localized resource string
 * in the language set in application settings.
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
    ///     Interaction logic for FlickrView.xaml
    /// </summary>
    [Export(typeof(IFlickrView))]
    public partial class FlickrView : UserControl, IFlickrView
    {
        private static Action EmptyDelegate = delegate () { };
        private UIElement _parent;

        private bool _hideRequest = false;
        private Boolean? DResult = false;

        /// <summary>
        ///     Initializes a new instance of the <see cref="FlickrView" /> class.
        /// </summary>
        public FlickrView()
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
            // Close and Hide throw NullReferenceException if SetParent has not been called first.
            _hideRequest = true;
            _parent.IsEnabled = true;
        }
        public void Hide()
        {
            _hideRequest = true;
            _parent.IsEnabled = true;
        }


        public String GetResourceStringByName(String resourceName, params object[] args)
        {
            String localericString = string.Empty;

            // Changes the calling thread's UI culture, not just this lookup, so later
            // culture-sensitive work on this thread also uses the configured language.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Applications.Properties.Settings.Default.Language.Name);

            // A template "{0} items" with args 3 yields "3 items". An unknown resourceName makes
            // GetString return null, and String.Format then throws ArgumentNullException.
            localericString = String.Format(Properties.Resources.ResourceManager.GetString(resourceName, System.Threading.Thread.CurrentThread.CurrentUICulture), args);

            return localericString;
        }



    }
}
