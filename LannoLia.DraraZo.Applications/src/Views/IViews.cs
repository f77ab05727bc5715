using System;
using System.ComponentModel;
using System.Waf.Applications;
using System.Windows;

namespace LannoLia.DraraZo.Applications.Views
{
    /// <summary>
    /// A view shown inside the shell window: ShowDialog disables the parent, Close and Hide
    /// enable it again.
    /// </summary>
    public interface IDialogView : IView
    {
        void SetParent(UIElement parent);

        bool? ShowDialog();

        void Close();

        void Hide();
    }

    /// <summary>
    /// The main window.
    /// </summary>
    public interface IShellView : IView
    {
        event CancelEventHandler Closing;

        event EventHandler Closed;

        void Show();

        void Close();

        double Left { get; set; }

        double Top { get; set; }

        bool IsMaximized { get; set; }
    }

    public interface IAutoUpdaterView : IView
    {
        event CancelEventHandler Closing;

        event EventHandler Closed;

        void Show();

        void Close();

        void Hide();
    }

    public interface ISlideShowView : IView
    {
        event CancelEventHandler Closing;

        event EventHandler Closed;

        void Show();

        void Close();

        void Hide();
    }

    /// <summary>
    /// The main page.
    /// </summary>
    public interface IMainView : IView
    {
    }

    /// <summary>
    /// The import page.
    /// </summary>
    public interface IMediaImportView : IView
    {
    }

    /// <summary>
    /// The start wizard.
    /// </summary>
    public interface IStartWizardView : IView
    {
    }

    /// <summary>
    /// The notice of a connected device.
    /// </summary>
    public interface IUSBConnectView : IView
    {
    }

    /// <summary>
    /// The search panel.
    /// </summary>
    public interface ISearchView : IView
    {
    }

    /// <summary>
    /// The tagging panel.
    /// </summary>
    public interface ITagsView : IView
    {
    }

    /// <summary>
    /// The Instagram import panel.
    /// </summary>
    public interface IInstagramView : IView
    {
    }

    /// <summary>
    /// The status bar.
    /// </summary>
    public interface IStatusBarView : IView
    {
    }

    /// <summary>
    /// The albums.
    /// </summary>
    public interface IAlbumsListView : IView
    {
    }

    /// <summary>
    /// The photo grid of an album.
    /// </summary>
    public interface IMediaListView : IView
    {
    }

    /// <summary>
    /// The search results.
    /// </summary>
    public interface ISearchMediaListView : IView
    {
    }

    /// <summary>
    /// The favourites.
    /// </summary>
    public interface IMediaFavoritesView : IView
    {
    }

    /// <summary>
    /// The private photos.
    /// </summary>
    public interface IMediaPrivateView : IView
    {
    }

    /// <summary>
    /// The timeline.
    /// </summary>
    public interface IMediaTimelineView : IView
    {
    }

    /// <summary>
    /// The map of geotagged photos.
    /// </summary>
    public interface IMediaMapView : IView
    {
    }

    /// <summary>
    /// The large preview, a window of its own.
    /// </summary>
    public interface IBigPreviewView : IView
    {
        event CancelEventHandler Closing;

        void Show();

        void Hide();
    }

    /// <summary>
    /// The faces.
    /// </summary>
    public interface IFacesView : IView
    {
    }

    public interface IAboutDialogView : IDialogView
    {
    }

    public interface IAchievementView : IDialogView
    {
    }

    public interface IActivationDialogView : IDialogView
    {
    }

    public interface IFaceInfoDialogView : IDialogView
    {
    }

    public interface IFacebookAuthorizationView : IDialogView
    {
    }

    public interface IFacebookView : IDialogView
    {
    }

    public interface IFlickrView : IDialogView
    {
    }

    public interface IHelpLayerView : IDialogView
    {
    }

    public interface IInitializationWindowView : IDialogView
    {
    }

    public interface ILastYearView : IDialogView
    {
    }

    public interface IMediaDuplicateView : IDialogView
    {
    }

    public interface IMediaExportView : IDialogView
    {
    }

    public interface IMessageBoxShellView : IDialogView
    {
    }

    public interface IProgressMessageDialogView : IDialogView
    {
    }

    public interface IPreferencesView : IDialogView
    {
    }
}
