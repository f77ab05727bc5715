/*
 * States carried by the change messages: what a tag, face, album or media change asks for or
 * reports back. Media changes only have Update.
 */
namespace LannoLia.DraraZo.Applications.Common.ItemElement
{
    public enum TagItemChangeState
    {
        Rename,
        Change,
        Icon,
        Nothing,
        SomethingWrong,
        GetFace,
        PeopleWait
    }

    public enum FaceItemChangeState
    {
        UnFow,
        PeopleWait,
        People,
        Unknown,
        CmpleteWait
    }

    public enum AlbumItemChangeState
    {
        Update,
        ChangeStateCover
    }

    public enum MediaItemChangeState
    {
        Update
    }
}
