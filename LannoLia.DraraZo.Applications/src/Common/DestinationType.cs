namespace LannoLia.DraraZo.Applications.Common
{
    /// <summary>
    /// The values of Tag.Destination and Category.Destination. Normal tags are 1 and geo tags, which carry coordinates, are 3.
    /// </summary>
    /// <summary>
    /// Which albums a view shows: the top level, the albums of one kind, or all.
    /// </summary>
    public enum AlbumViewLevel
    {
        TopLevel,
        SecondLevel,
        All
    }

    public enum DestinationType
    {
        TagT = 1,
        FaceT = 2,
        Map = 3,
        PersonMap = 4,
        GeoT = 5,
        PlaceT = 6,
        Person = 7,
        Search = 8
    }
}
