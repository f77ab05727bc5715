/*
 * Main view user control, exported through MEF as the IMainView implementation. Its handlers open
 * the tagging and search expanders from their vertical buttons. It looks up localized resource
 * strings in the language chosen in the settings. It also takes dropped files and folders, sorts
 * them by what exists on disk, and passes each group to the ZZTools client singleton with its own
 * scan state.
 */
namespace LannoLia.DraraZo.Presentation.Views
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using LannoLia.DraraZo.Applications.Common.CrawlerService;
    using LannoLia.DraraZo.Applications.Common.Helpers;
    using LannoLia.DraraZo.Applications.Common.ZZTools;
    using LannoLia.DraraZo.Applications.Properties;
    using LannoLia.DraraZo.Applications.Views;

    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    [Export(typeof(IMainView))]
    public partial class MainView : UserControl, IMainView
    {
        public MainView()
        {
            this.InitializeComponent();
        }

        private void TaggingVerticalButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Only sets the expander to open, so repeated clicks never collapse it.
            this.TaggingPanelExpander.IsExpanded = true;
        }

        private void SearchVerticalButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.SearchPanelExpander.IsExpanded = true;
        }

        /// <summary>
        /// The get resource string by name.
        /// </summary>
        /// <param name="resourceName">
        /// The resource name.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string GetResourceStringByName(string resourceName, params object[] args)
        {
            // Strings come from the Presentation project's resources, while the language comes
            // from the Applications project's settings.
            var clientResourceManager = LannoLia.DraraZo.Presentation.Properties.Resources.ResourceManager;
            var result = string.Empty;
            // Sets the calling thread's UI culture from the saved language before the lookup, so
            // CultureInfo.CurrentUICulture on the next line reflects that setting. The change
            // stays on the thread after this method returns.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(Settings.Default.Language.Name);
            // The args fill placeholders such as {0}. An unknown resource name makes GetString
            // return null, and string.Format then throws ArgumentNullException.
            result = string.Format(clientResourceManager.GetString(resourceName, CultureInfo.CurrentUICulture), args);
            return result;
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            // "FileDrop" is the Windows file-drop format, so drags that do not carry paths return
            // null and are ignored.
            var data = e.Data.GetData("FileDrop");
            if (data == null)
            {
                return;
            }

            var dataList = (string[])data;
            var filesList = new List<string>();
            var foldersList = new List<string>();

            foreach (var dropedItem in dataList)
            {
                // Directories are checked first. Paths that are neither an existing directory nor
                // an existing file are skipped silently.
                if (Directory.Exists(dropedItem))
                {
                    foldersList.Add(dropedItem);
                }
                else if (File.Exists(dropedItem))
                {
                    filesList.Add(dropedItem);
                }
            }

            // Files and folders are scanned in separate calls, files first. For example, two files
            // and one folder give a PreciseGmtScan over two paths, then a LocateFolder over one.
            // An empty list skips its call.
            if (filesList.Count != 0)
            {
                ZZToolsClient.Instance.ZZToolsScan(ScanState.PreciseGmtScan, ImageSizeFilter.All, filesList);
            }

            if (foldersList.Count != 0)
            {
                ZZToolsClient.Instance.ZZToolsScan(ScanState.LocateFolder, ImageSizeFilter.All, foldersList);
            }
        }

        private void Image_DragEnter(object sender, DragEventArgs e)
        {
            var isDataExpected = false;
            var data = e.Data.GetData("FileDrop");
            if (data != null)
            {
                var dataList = (string[])data;
                foreach (var dropedItem in dataList)
                {
                    if (Directory.Exists(dropedItem))
                    {
                        isDataExpected = true;
                        break;
                    }

                    if (File.Exists(dropedItem))
                    {
                        isDataExpected = true;
                        break;
                    }
                }
            }
        }

        private void DragImage_DragLeave(object sender, DragEventArgs e)
        {
        }

        private void AutoCompleteBox_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Marking the routed click as handled stops it from bubbling up to ancestor elements.
            e.Handled = true;
        }
    }
}
