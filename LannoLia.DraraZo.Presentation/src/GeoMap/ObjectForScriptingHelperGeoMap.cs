/*
 * Bridges a map page in a browser control and the tagging view model. Script calls the public
 * COM-visible methods, which forward tag saves to TagsViewModel, store a dropped marker's
 * coordinates on the tagging-and-search service, and reverse-geocode those coordinates into the
 * search text, location and country code. UI updates and the "hideInfo" script call are queued on
 * the application dispatcher. Every method that uses TagsViewModel needs it non-null, and
 * DropMarker also needs TaggingAndSearchService.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Device.Location;
using LannoLia.DraraZo.Applications.Common.Google.Api.Maps.Service.Geocoding;
using LannoLia.DraraZo.Applications.Properties;
using LannoLia.DraraZo.Applications.ViewModels;

namespace LannoLia.DraraZo.Presentation.GeoMap
{
    /// <summary>
    /// COM visibility lets script in a hosted page call the public methods. The FullTrust demand
    /// requires every caller up the stack to hold full trust.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [ComVisibleAttribute(true)]
    public class ObjectForScriptingHelperGeoMap
    {
        private Views.TagsListView mExternalWPF;
        /// <summary>
        /// Stays null when the constructor gets a null view model or one with no ManagementTASS,
        /// and DropMarker dereferences it.
        /// </summary>
        private readonly Applications.Services.IManagementTaggingAndSearchService TaggingAndSearchService;
        public TagsViewModel TagsViewModel;
        private string _curentCountry = "";
        public ObjectForScriptingHelperGeoMap(Views.TagsListView w, TagsViewModel tagsViewModel)
        {
            mExternalWPF = w;

            TagsViewModel = tagsViewModel;
            if(tagsViewModel != null)
                if (tagsViewModel.ManagementTASS != null)
                    TaggingAndSearchService = tagsViewModel.ManagementTASS;
        }

        /// <summary>
        /// Runs the view model's push step, then queues hiding the page's info window at DataBind
        /// priority. The script call runs only if the browser is loaded, and any exception it
        /// throws is ignored.
        /// </summary>
        public void InvokeMeFromJavascript(object jsscript)
        {
            TagsViewModel.PushAddOrTaggingGeoTag();

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() => {
                if (TagsViewModel.PlaceaBrowser.IsLoaded == true) { 
                    try
                    {
                        TagsViewModel.PlaceaBrowser.InvokeScript("hideInfo");
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }));
        }

        /// <summary>
        /// Works like InvokeMeFromJavascript but saves the tag with the name, country and
        /// coordinates the page passes, with the arguments in lng-then-lat order.
        /// </summary>
        public void SaveTagFromJavascript(string nameTag, string country, double lng, double lat)
        {

            TagsViewModel.AddOrTaggingGeoTag( nameTag, country, lng, lat);

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
            {
                if (TagsViewModel.PlaceaBrowser.IsLoaded == true)
                {
                    try
                    {
                        TagsViewModel.PlaceaBrowser.InvokeScript("hideInfo");
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }));
        }

        public void AutocompleteString(object autocomplete)
        {
        }
        /// <summary>
        /// Parses a "(lat, lng)" string and, when neither coordinate is zero, asks the geocoding
        /// service for the address at that point. A point exactly on the equator or the prime
        /// meridian skips the request.
        /// </summary>
        public void AutocompletGetPositione(object autocomplete)
        {
            var curentPoilnt = autocomplete as string;
            var point_loc = ParseGeoCoordinate(curentPoilnt);

            double Longitude = 0;
            double Latitude = 0;

            Longitude = point_loc.Longitude;
            Latitude = point_loc.Latitude;

            if (Longitude != 0 && Latitude != 0)
            {
                var request = new GeocodingRequest();
                // Invariant culture keeps the decimal separator a dot, so 48.1 and 11.5 become
                // "48.1,11.5" under any UI culture.
                string address = Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
                request.Address = address;
                request.Language = Settings.Default.Language.Name;
                request.Sensor = "false";

                GeocodingResponse geocode = GeocodingService.GetResponse(request);

                if (geocode.Status == ServiceResponseStatus.OK)
                {
                    string myAdress = geocode.Results[0].FormattedAddress;
                }
            }

        }
        /// <summary>
        /// Parses a string into a GeoCoordinate object
        /// </summary>
        /// <param name="input">The value to parse</param>
        /// <returns>The corresponding GeoCoordinate object</returns>
        public GeoCoordinate ParseGeoCoordinate(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                throw new ArgumentException("input");
            }

            if (input == "Unknown")
            {
                return GeoCoordinate.Unknown;
            }

            // Splitting "(48.1, 11.5)" on commas, parentheses and quotes yields "", "48.1", "
            // 11.5", "", which is exactly four parts with latitude second and longitude third;
            // double.Parse accepts the leading space. Any extra comma, quote or parenthesis
            // changes the count and throws.
            string[] items = input.Split(new char[] { ',', ')', '(', '"' });

            if (items.Length != 4)
            {
                throw new ArgumentException("Invalid format");
            }

            double latitude = double.Parse(items[1], System.Globalization.CultureInfo.InvariantCulture);
            double longitude = double.Parse(items[2], System.Globalization.CultureInfo.InvariantCulture);

            return new GeoCoordinate(latitude, longitude);
        }

        public void Adress(object obj)
        {
        }

        /// <summary>
        /// Records the marker's coordinates on the service, reverse-geocodes them and, only when
        /// the status is OK, scans every result. The first neighborhood sets the search text, the
        /// first locality fills TestLocation and a fallback name, and the first country sets
        /// CurentCountry.
        /// </summary>
        public void DropMarker(double lng, double lat)
        {
            TaggingAndSearchService.CurentLongitude = Convert.ToDouble(lng);
            TaggingAndSearchService.CurentLatitude = Convert.ToDouble(lat);

            String tempText = "";

            var request = new GeocodingRequest();
            string address = lat.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + lng.ToString(System.Globalization.CultureInfo.InvariantCulture);
            request.Address = address;
            request.Language = Settings.Default.Language.Name;
            request.Sensor = "false";
            GeocodingResponse geocode = GeocodingService.GetResponse(request);

            if (geocode.Status == ServiceResponseStatus.OK)
            {
                bool firstNeighborhoodForDesene = true;
                bool firstLocalityForDesene = true;
                bool firstCountryForDesene = true;
                foreach (GeocodingResult result in geocode.Results)
                {
                    foreach (AddressType type in result.Types)
                    {
                        // Once a neighborhood has been taken the flag is false, so this loop
                        // breaks on its first type and later results cannot overwrite it. The
                        // locality and country loops below work the same way.
                        if (firstNeighborhoodForDesene)
                        {
                            if (type == AddressType.Neighborhood)
                            {
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() => {
                                    TagsViewModel.AutoSearchText = result.Components[0].LongName;
                                }));
                                firstNeighborhoodForDesene = false;
                            }
                        }
                        else break;
                    }
                    foreach (AddressType type in result.Types)
                    {
                        if (firstLocalityForDesene)
                        {
                            if (type == AddressType.Locality)
                            {
                                tempText = result.Components[0].LongName;
                                TagsViewModel.TestLocation = result.FormattedAddress;
                                firstLocalityForDesene = false;
                            }
                        }
                        else break;
                    }
                    foreach (AddressType type in result.Types)
                    {
                        if (firstCountryForDesene)
                        {
                            if (type == AddressType.Country)
                            {
                                // The short name gets an underscore prefix, so a short name "FR"
                                // is stored as "_FR".
                                TaggingAndSearchService.CurentCountry = "_" + result.Components[0].ShortName;
                                firstCountryForDesene = false;
                            }
                        }
                        else break;
                    }
                }
                // With no neighborhood in any result, the search text falls back to the first
                // locality's long name, or to an empty string if no locality was found either.
                if (firstNeighborhoodForDesene)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
                    {
                        TagsViewModel.AutoSearchText = tempText;
                    }));
                }
            }
        }
    }
}
