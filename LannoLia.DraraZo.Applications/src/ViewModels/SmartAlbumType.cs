namespace LannoLia.DraraZo.Applications.ViewModels
{
    /// <summary>
    /// The kinds of albums. The client's names for the social-network and recent albums are the
    /// service's under another name.
    /// </summary>
    public enum SmartAlbumType
    {
        None,
        Folder,
        Folders,
        Events,
        Place,
        People,
        Authors,
        Web,
        Socialnetwork,
        Tags,
        SmartAlbums,
        Recent,
        FacebookAlbum,
        InstagramAlbum,
        FlickrAlbum,
        Facebook = FacebookAlbum,
        Instagram = InstagramAlbum,
        Flickr = FlickrAlbum,
        RecentlyAddedAlbum = Recent,
        Dropbox,
        SmartAlbumByTag,
        SmartAlbumByUser,
        AlbumWithPhotos,
        Pano,
        SelfieAlbum,
        ScreenshotAlbam,
        SlideShow,
        Vodeo,
        AnimatedAlbum,
        LivePhotoAlbum
    }
}
