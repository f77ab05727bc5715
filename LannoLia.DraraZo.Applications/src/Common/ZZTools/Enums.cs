namespace LannoLia.DraraZo.Applications.Common.ZZTools
{
    public enum CountState
    {
        Path
    }

    public enum SocialNetwork
    {
        Facebook,
        Instagram,
        Flickr
    }

    public enum PostToSN
    {
    }

    public enum TagTypeState
    {
        Normal,
        Face
    }

    public enum TagWorkState
    {
        AddEntityTagItemElement,
        DeleteEntityTagItemElement,
        AddTagItemElementToCategory,
        AddTagItemElementWithTagItemItem,
        Wait
    }

    /// <summary>
    /// The first letter of the two "Certainly" members is the Cyrillic С, as the callers spell them.
    /// </summary>
    public enum StateControls
    {
        СertainlyActive,
        QuestionableActive,
        СertainlyNonactive
    }

    public enum FaceRefreshState
    {
        FaceRefreshLastFaceItemElement,
        FaceRefreshRandomFaceItemElement
    }

    public enum MediaAlbumTag
    {
        Media,
        Album
    }

    /// <summary>
    /// Stored by name under settings key 11.
    /// </summary>
    public enum LoadPerformance
    {
        NoPause,
        Normal,
        HardPause
    }
}
