using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Waf.Applications;
using System.Windows;
using System.Windows.Controls;
using LannoLia.DraraZo.Applications.Properties;
using LannoLia.DraraZo.Applications.Views;
using LannoLia.DraraZo.Presentation.Properties;


namespace LannoLia.DraraZo.Presentation.Views
{
    /// <summary>
    /// AchievementView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(IAchievementView))]
    public partial class AchievementView : UserControl, IAchievementView
    {
        /// <summary>
        /// The initial Result of ShowDialog
        /// </summary>
        private bool? DResult = false;

        /// <summary>
        /// True, if Hide() or Close() was called.
        /// </summary>
        private bool _hideRequest = false;


        private UIElement _parent;
        public AchievementView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Set the parent element which is re-enabled when the dialog is closed or hidden.
        /// </summary>
        /// <param name="parent">Window for dialog</param>
        public void SetParent(UIElement parent)
        {
            _parent = parent;
        }
        /// <summary>
        /// Shows dialog
        /// </summary>
        /// <returns>DialogResult</returns>
        public bool? ShowDialog()
        {
            DResult = false;
            _hideRequest = false;
            return DResult;
        }


        /// <summary>
        /// Close the Dialog
        /// </summary>
        public void Close()
        {
            _hideRequest = true;
            _parent.IsEnabled = true;

        }

        /// <summary>
        /// Hide the dialog.
        /// </summary>
        public void Hide()
        {
            _hideRequest = true;
            _parent.IsEnabled = true;
        }

        /// <summary>
        /// Gets the string associated with the specified name.
        /// </summary>
        /// <param name="resourceName">Name of string resource.</param>
        /// <returns>Value of resource</returns>
        public string GetResourceStringByName(String resourceName, params object[] args)
        {
            string resourceString = string.Empty;

            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Settings.Default.Language.Name);
            resourceString = string.Format(Properties.Resources.ResourceManager.GetString(resourceName, System.Globalization.CultureInfo.CurrentUICulture), args);
            return resourceString;
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
