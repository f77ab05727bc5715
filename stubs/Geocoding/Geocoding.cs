// Stand-in for the Google geocoding web service client that the place-tagging map's helper calls.
// The web service is not reached from here (no network, and it needs a key): every request is
// answered ZERO_RESULTS, so the helper finds no address for a position.
using System.Collections.Generic;

namespace LannoLia.DraraZo.Applications.Common.Google.Api.Maps.Service.Geocoding
{
    public enum ServiceResponseStatus
    {
        OK,
        ZeroResults
    }

    public enum AddressType
    {
        Neighborhood,
        Locality,
        Country
    }

    public class GeocodingRequest
    {
        public string Address { get; set; }

        public string Language { get; set; }

        public string Sensor { get; set; }
    }

    public class AddressComponent
    {
        public string LongName { get; set; }

        public string ShortName { get; set; }
    }

    public class GeocodingResult
    {
        public IEnumerable<AddressType> Types { get; set; } = new AddressType[0];

        public string FormattedAddress { get; set; }

        public AddressComponent[] Components { get; set; } = new AddressComponent[0];
    }

    public class GeocodingResponse
    {
        public ServiceResponseStatus Status { get; set; }

        public GeocodingResult[] Results { get; set; } = new GeocodingResult[0];
    }

    public static class GeocodingService
    {
        public static GeocodingResponse GetResponse(GeocodingRequest request)
        {
            return new GeocodingResponse { Status = ServiceResponseStatus.ZeroResults };
        }
    }
}
