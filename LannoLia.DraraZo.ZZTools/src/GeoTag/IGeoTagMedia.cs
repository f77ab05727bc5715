using System;

namespace LannoLia.DraraZo.ZZTools.GeoTag
{
    /// <summary>
    /// Creates the tags of places.
    /// </summary>
    public interface IGeoTagMedia
    {
        void AddNewGeoTag(Guid idTransaction, string tagName, double lng, double lat, byte[] preview);
    }
}
