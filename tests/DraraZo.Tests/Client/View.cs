/*
 * Implements every client view interface on one UIElement, so any view model can be built and
 * exercised without real windows. It records whether it is shown and remembers a parent to enable
 * again on hide. Close follows a fixed order: Closing may cancel; otherwise the view hides, is
 * marked closed and raises Closed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using LannoLia.DraraZo.Applications.Views;

namespace DraraZo.Tests.Client
{
    /// <summary>
    /// The client's views as its view models see them. A dialog enables its parent again when it
    /// closes; a window that has closed cannot be shown again, as WPF's cannot.
    /// </summary>
    internal class View : UIElement, IAlbumsListView, IMediaListView, ITagsView, ISearchView, ISearchMediaListView, IMainView, IFacesView,
        IMediaFavoritesView, IMediaPrivateView, IMediaMapView, IMediaTimelineView, IMediaImportView, IInstagramView, IStatusBarView, IShellView,
        IPreferencesView, IActivationDialogView, IMediaExportView, IProgressMessageDialogView, ISlideShowView, IBigPreviewView, IAutoUpdaterView,
        IAboutDialogView, IAchievementView, IFaceInfoDialogView, IFacebookAuthorizationView, IFacebookView, IFlickrView, IHelpLayerView,
        IInitializationWindowView, ILastYearView, IMediaDuplicateView, IMessageBoxShellView, IStartWizardView, IUSBConnectView
    {
        /// <summary>
        /// Set through SetParent; Hide enables it again, which is how a closing dialog hands input
        /// back to the page behind it.
        /// </summary>
        private UIElement _parent;
        /// <summary>
        /// Set only by a Close that was not cancelled; after that, Show throws.
        /// </summary>
        private bool _isClosed;

        public object DataContext { get; set; }

        public bool IsShown { get; private set; }

        public event CancelEventHandler Closing;

        public event EventHandler Closed;

        public double Left { get; set; }

        public double Top { get; set; }

        public bool IsMaximized { get; set; }

        public void SetParent(UIElement parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Returns false at once instead of blocking, so the test keeps running while the dialog
        /// counts as shown.
        /// </summary>
        public bool? ShowDialog()
        {
            IsShown = true;
            return false;
        }

        public void Show()
        {
            if (_isClosed)
            {
                throw new InvalidOperationException("The window is closed.");
            }
            IsShown = true;
        }

        public void Hide()
        {
            IsShown = false;
            if (_parent != null)
            {
                _parent.IsEnabled = true;
            }
        }

        public void Close()
        {
            // A Closing handler can set Cancel to keep the view open; then nothing else happens.
            var e = new CancelEventArgs();
            Closing?.Invoke(this, e);
            if (!e.Cancel)
            {
                // Hide runs before Closed is raised, so Closed handlers already see the parent
                // enabled again.
                Hide();
                _isClosed = true;
                Closed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
