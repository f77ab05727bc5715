namespace LannoLia.DraraZo.Applications.DataModels
{
    /// <summary>
    /// Include adds the media of a tag, Clarify keeps only media that carry every clarifying tag, Exclude removes the media of a tag.
    /// </summary>
    public enum SearchOperation
    {
        Include,
        Clarify,
        Exclude
    }
}
