/*
 * Composed by MEF, the controller hands its view models to the shared ZZToolsClient callback while
 * it is being built. Run then shows the shell, checks for updates and brings the client online,
 * and Shutdown takes it offline. Because the constructor has to run before Run, the callback
 * already holds every view model when ApplicationOn and SynchronizationRequest are sent.
 * Connection failures in Run and Shutdown go to the event log and are not thrown.
 */
using System;
using System.ComponentModel.Composition;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.ViewModels;

namespace LannoLia.DraraZo.Applications.Controllers
{
    /// <summary>
    /// Starts the client: hands the view models to the service's callback, shows the main window,
    /// connects to the service and asks it for the catalogue; at the end tells the service the
    /// client is gone.
    /// </summary>
    [Export]
    public class ApplicationController
    {
        private readonly ShellViewModel _shell;
        private readonly MainViewModel _main;

        /// <summary>
        /// AllowDefault leaves the property null when no part exports the type, which is why
        /// CheckForUpdates tests it first.
        /// </summary>
        [Import(AllowDefault = true)]
        public AutoUpdaterViewModel AutoUpdater { get; set; }

        // The view models that nothing else asks for; importing them creates them, and each sets
        // itself as the DataContext of its view.
        [Import(AllowDefault = true)]
        public SearchViewModel Search { get; set; }

        [Import(AllowDefault = true)]
        public ActivationDialogViewModel Activation { get; set; }

        [Import(AllowDefault = true)]
        public PreferencesViewModel Preferences { get; set; }

        [Import(AllowDefault = true)]
        public MediaExportViewModel MediaExport { get; set; }

        [Import(AllowDefault = true)]
        public HelpLayerViewModel HelpLayer { get; set; }

        [Import(AllowDefault = true)]
        public MessageBoxShellViewModel MessageBox { get; set; }

        [Import(AllowDefault = true)]
        public FacebookAuthorizationViewModel FacebookAuthorization { get; set; }

        /// <summary>
        /// None of these parameters has AllowDefault, so composing the controller fails if any one
        /// of them cannot be supplied.
        /// </summary>
        [ImportingConstructor]
        public ApplicationController(ShellViewModel shell, MainViewModel main, AlbumsListViewModel albumsList, MediaListViewModel mediaList,
            SearchMediaListViewModel searchMediaList, MediaPrivateViewModel mediaPrivate, FacesViewModel faces, TagsViewModel tags,
            MediaMapViewModel mediaMap, MediaTimelineViewModel timeline, MediaFavoritesViewModel mediaFavorites, MediaImportViewModel mediaImport,
            MediaDuplicateViewModel mediaDuplicates, AchievementViewModel achievements)
        {
            _shell = shell;
            _main = main;
            // Instance is a single shared client, so these assignments replace whatever view
            // models its callback held before.
            ZZToolsCallback callback = ZZToolsClient.Instance.Callback;
            callback.Main = main;
            callback.AlbumsList = albumsList;
            callback.MediaList = mediaList;
            callback.SearchMediaList = searchMediaList;
            callback.MediaPrivate = mediaPrivate;
            callback.Faces = faces;
            callback.Tags = tags;
            callback.MediaMap = mediaMap;
            callback.Timeline = timeline;
            callback.MediaFavorites = mediaFavorites;
            callback.MediaImport = mediaImport;
            callback.MediaDuplicates = mediaDuplicates;
            callback.Achievements = achievements;
        }

        public void Run()
        {
            // The shell is shown before anything that can fail, so it stays up even when the
            // connection steps below throw. The update check sits outside the try, so its
            // exceptions leave Run.
            _shell.Show();
            CheckForUpdates();
            try
            {
                // An exception here skips every step after it. For example, if ApplicationOn
                // throws, no synchronization is requested and the Albums page is not shown.
                _main.Connecting();
                ZZToolsClient.Instance.ApplicationOn();
                ZZToolsClient.Instance.SynchronizationRequest();
                _main.ShowPage("Albums");
                _main.CheckPhotoThisDay();
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.NetServices);
                // The dialog is closed only when one exists.
                if (_main.InitializationDialog != null)
                {
                    _main.InitializationDialog.Close();
                }
            }
        }

        /// <summary>
        /// Shows the update window when the update server offers a newer version.
        /// </summary>
        public void CheckForUpdates()
        {
            // Because of short-circuiting, CheckForUpdates is never called on a missing updater.
            // The view must implement IAutoUpdaterView for the cast to succeed.
            if (AutoUpdater != null && AutoUpdater.CheckForUpdates())
            {
                ((Views.IAutoUpdaterView)AutoUpdater.View).Show();
            }
        }

        public void Shutdown()
        {
            try
            {
                // A failed ApplicationOff is only logged, so Close still runs. An exception from
                // Close itself is not caught.
                ZZToolsClient.Instance.ApplicationOff();
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.NetServices);
            }
            ZZToolsClient.Instance.Close();
        }
    }
}
