namespace LannoLia.DraraZo.Applications.DataModels
{
    /// <summary>
    /// Include adds the media of a tag, Clarify keeps only media that carry every clarifying tag, Exclude removes the media of a tag.
    /// The service also names them Add and Except, and, for a smart album's collections,
    /// IncludedCollection, IncludedOrCollection and ExcludedCollection.
    /// </summary>
    public enum SearchOperation
    {
        Include,
        Clarify,
        Exclude,
        Add = Include,
        Except = Exclude,
        IncludedCollection = Include,
        IncludedOrCollection = Clarify,
        ExcludedCollection = Exclude
    }
}
