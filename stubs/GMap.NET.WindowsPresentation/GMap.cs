// Stand-in for GMap.NET (its WPF map control), which no package registry serves here. A map
// renderer and its tile servers are not rebuilt: GMapControl is a plain control that keeps the
// map's position, provider and cache mode and shows the position as text.
using System.Windows;
using System.Windows.Controls;

namespace GMap.NET
{
    public struct PointLatLng
    {
        public PointLatLng(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; set; }

        public double Lng { get; set; }

        public override string ToString()
        {
            return Lat + ", " + Lng;
        }
    }

    public enum AccessMode
    {
        ServerOnly,
        ServerAndCache,
        CacheOnly
    }

    /// <summary>
    /// The map manager: whether tiles come from the server, the cache or both.
    /// </summary>
    public class GMaps
    {
        public static GMaps Instance { get; } = new GMaps();

        public AccessMode Mode { get; set; } = AccessMode.ServerAndCache;
    }
}

namespace GMap.NET.MapProviders
{
    public abstract class GMapProvider
    {
        public abstract string Name { get; }
    }

    public class GoogleMapProvider : GMapProvider
    {
        public static GoogleMapProvider Instance { get; } = new GoogleMapProvider();

        public override string Name
        {
            get { return "GoogleMap"; }
        }
    }
}

namespace GMap.NET.WindowsPresentation
{
    using GMap.NET.MapProviders;

    public class GMapMarker
    {
        public GMapMarker(PointLatLng position)
        {
            Position = position;
        }

        public PointLatLng Position { get; set; }
    }

    public class GMapControl : ContentControl
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            "Position", typeof(PointLatLng), typeof(GMapControl),
            new PropertyMetadata(default(PointLatLng), (control, e) => ((GMapControl)control).Content = e.NewValue.ToString()));

        public GMaps Manager
        {
            get { return GMaps.Instance; }
        }

        public GMapProvider MapProvider { get; set; }

        public PointLatLng Position
        {
            get { return (PointLatLng)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }
    }
}
