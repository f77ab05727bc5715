namespace LannoLia.DraraZo.Applications.Services
{
    /// <summary>
    /// The place chosen on the tagging map: where the user dropped the marker, and its country.
    /// </summary>
    public class ManagementTaggingAndSearchService : IManagementTaggingAndSearchService
    {
        public double CurentLongitude { get; set; }

        public double CurentLatitude { get; set; }

        public string CurentCountry { get; set; }
    }
}
