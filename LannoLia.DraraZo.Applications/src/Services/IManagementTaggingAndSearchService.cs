namespace LannoLia.DraraZo.Applications.Services
{
    /// <summary>
    /// The place chosen on the tagging map.
    /// </summary>
    public interface IManagementTaggingAndSearchService
    {
        double CurentLongitude { get; set; }

        double CurentLatitude { get; set; }

        string CurentCountry { get; set; }
    }
}
