using System.Collections.Generic;

namespace LannoLia.DraraZo.Applications.Common.CrawlerService
{
    public static class ExtentionFilters
    {
        /// <summary>
        /// The extensions of the pictures the catalogue takes, lower-case with the dot.
        /// </summary>
        public static ICollection<string> ImageExtensions { get; } = new HashSet<string>
        {
            ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff"
        };
    }
}
