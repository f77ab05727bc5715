namespace LannoLia.DraraZo.Applications.ViewModels
{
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
        FlickrAlbum
    }
}
