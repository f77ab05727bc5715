/*
 * Code-behind for the media import view, exported through MEF as IMediaImportView, which accepts
 * files and folders by drag-and-drop or a folder picker and starts scans. Drag events colour the
 * drop border through the view model: hovering sets the second colour, and leaving or dropping
 * restores the first. Dropped paths are split into existing files and existing directories, and
 * each non-empty group goes to ZZToolsClient as its own scan. Localized strings are read from the
 * resource manager after the thread's UI culture is set from settings.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Waf.Applications;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.ComponentModel.Composition;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Common.CrawlerService;
using LannoLia.DraraZo.Applications.Common.Helpers;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.Properties;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Applications.Views;

namespace LannoLia.DraraZo.Presentation.Views
{
    [Export (typeof (IMediaImportView))]
    public partial class ImportView : IMediaImportView
    {
        /// <summary>
        /// Returns null when DataContext is not a MediaImportViewModel, and every handler below
        /// dereferences it directly.
        /// </summary>
        private MediaImportViewModel ViewModel => DataContext as MediaImportViewModel;

        public ImportView ()
            => InitializeComponent ();

        private void Image_Drop (object sender, DragEventArgs e)
        {
            // Restores the border colour before the data check, so it is reset even when the drop
            // carries no file list.
            ViewModel.DragDropColorBorder = ViewModel.DragDropColorFirst;
            object data = e.Data.GetData ("FileDrop");

            if (data == null)
            {
                return;
            }

            string[] files = (string[])data;

            var imageFiles = new List<string> ();
            var imageDirectories = new List<string> ();

            // Paths that are neither an existing directory nor an existing file are skipped
            // without notice.
            foreach (string file in files)
            {
                if (Directory.Exists (file))
                {
                    imageDirectories.Add (file);
                }
                else if (File.Exists (file))
                {
                    imageFiles.Add (file);
                }
            }

            // One file and one folder dropped together start two scans: a single-file scan for the
            // file and a multiple-file scan for the folder.
            if (imageFiles.Count != 0)
            {
                ZZToolsClient.Instance.ZZToolsScan (
                    ScanState.RunningSingleFile,
                    ImageSizeFilter.MOBILE_PHONE,
                    imageFiles);
            }
            if (imageDirectories.Count != 0)
            {
                ZZToolsClient.Instance.ZZToolsScan (
                    ScanState.RunningMultipleFile,
                    ImageSizeFilter.MOBILE_PHONE,
                    imageDirectories);
            }
        }

        private void Image_DragEnter (object sender, DragEventArgs e)
        {
            // Becomes true as soon as one dropped path exists as a directory or file; later paths
            // are not checked.
            bool flag = false;

            object data = e.Data.GetData ("FileDrop");

            if (data != null)
            {
                string[] files = (string[])data;

                foreach (string file in files)
                {
                    if (Directory.Exists (file))
                    {
                        flag = true;
                        break; //如果存在就退出循環
                    }
                    else if (File.Exists (file))
                    {
                        flag = true;
                        break; //如果存在就退出循環
                    }
                }
            }
            // The cursor shows Copy only if at least one path exists, and the event is marked
            // handled so it is not routed further.
            e.Effects = flag ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Scans the folder the user picks.
        /// </summary>
        private void UploadFromFolderButton_Click (object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog ())
            {
                // Cancelling the dialog starts no scan.
                if (dialog.ShowDialog () == System.Windows.Forms.DialogResult.OK)
                {
                    // Unlike drops, the picker starts its scan through the view model as a partial
                    // scan of the one selected folder.
                    ViewModel.Scan (ScanState.PartialScan, new List<string> { dialog.SelectedPath });
                }
            }
        }

        private void DragImage_DragLeave (object sender, DragEventArgs e)
            => ViewModel.DragDropColorBorder = ViewModel.DragDropColorFirst;

        /// <summary>
        /// Called repeatedly while the pointer moves over the target, keeping the hover colour in
        /// place.
        /// </summary>
        private void Image_DropOver (object sender, DragEventArgs e)
            => ViewModel.DragDropColorBorder = ViewModel.DragDropColorSecond;



        public string GetResourceStringByName (string resourceName, params object[] args)
        {
            string key = string.Empty;

            // This assignment stays on the current thread, so later culture-sensitive work on that
            // thread also uses the configured language.
            Thread.CurrentThread.CurrentUICulture =
                new CultureInfo (Settings.Default.Language.Name);

            // The args fill the placeholders in the localized text. For example, a resource of
            // "{0} items" with args 3 gives "3 items".
            key = string.Format (
                Properties.Resources.ResourceManager.GetString (
                    resourceName,
                    CultureInfo.CurrentUICulture),
                args);

            return key;
        }
    }
}
