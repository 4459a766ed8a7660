// Stand-in for the Xamarin.Forms.GoogleMaps package: the map keeps its pins, lines, region and camera
// as plain data, which the host prints; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>
    /// Only three types are defined here, while the package's MapType also has Terrain and None.
    /// </summary>
    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }

    /// <summary>
    /// The package's PinType also has SavedPin and SearchResult, which are missing here.
    /// </summary>
    public enum PinType
    {
        Generic,
        Place
    }

    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0:0.#####},{1:0.#####}", Latitude, Longitude);
    }

    public struct Distance
    {
        private Distance(double meters) => Meters = meters;

        public double Meters { get; }

        public static Distance FromMeters(double meters) => new Distance(meters);

        public static Distance FromMiles(double miles) => new Distance(miles * 1609.344);
    }

    public sealed class MapSpan
    {
        private MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }

        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public sealed class CameraPosition
    {
        public CameraPosition(Position target, double zoom, double bearing, double tilt)
        {
            Target = target;
            Zoom = zoom;
            Bearing = bearing;
            Tilt = tilt;
        }

        public Position Target { get; }

        public double Zoom { get; }

        public double Bearing { get; }

        public double Tilt { get; }
    }

    /// <summary>A camera move: to a position only (Zoom null keeps the zoom) or to a whole camera position.</summary>
    [TypeConverter(typeof(CameraUpdateConverter))]
    public sealed class CameraUpdate
    {
        internal CameraUpdate(Position target, double? zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public Position Target { get; }

        public double? Zoom { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewPosition(Position position) => new CameraUpdate(position, null);

        public static CameraUpdate NewCameraPosition(CameraPosition position) => new CameraUpdate(position.Target, position.Zoom);
    }

    /// <summary>Reads "latitude,longitude,zoom,bearing,tilt", as the XAML writes InitialCameraUpdate.</summary>
    public sealed class CameraUpdateConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var parts = Array.ConvertAll(value.Split(','), p => double.Parse(p, CultureInfo.InvariantCulture));
            return CameraUpdateFactory.NewCameraPosition(new CameraPosition(new Position(parts[0], parts[1]), parts[2], parts[3], parts[4]));
        }
    }

    public sealed class BitmapDescriptor
    {
        internal BitmapDescriptor(string description) => Description = description;

        public string Description { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor DefaultMarker(Color color) => new BitmapDescriptor("marker " + color.ToHex());

        public static BitmapDescriptor FromStream(Stream stream) => new BitmapDescriptor(stream == null ? "no image" : "image of " + stream.Length + " bytes");
    }

    public class Pin
    {
        public PinType Type { get; set; }

        public Position Position { get; set; }

        public string Label { get; set; }

        public string Address { get; set; }

        public BitmapDescriptor Icon { get; set; }

        public object Tag { get; set; }

        public int ZIndex { get; set; }

        public bool IsDraggable { get; set; }
    }

    public class Polyline
    {
        public IList<Position> Positions { get; } = new List<Position>();

        public Color StrokeColor { get; set; }

        public float StrokeWidth { get; set; }
    }

    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        public static readonly BindableProperty IsTrafficEnabledProperty = BindableProperty.Create(nameof(IsTrafficEnabled), typeof(bool), typeof(Map), false);

        public static readonly BindableProperty InitialCameraUpdateProperty = BindableProperty.Create(nameof(InitialCameraUpdate), typeof(CameraUpdate), typeof(Map), null);

        private CameraUpdate moved;

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public IList<Polyline> Polylines { get; } = new ObservableCollection<Polyline>();

        public Pin SelectedPin { get; set; }

        public MapType MapType
        {
            get => (MapType)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public bool IsTrafficEnabled
        {
            get => (bool)GetValue(IsTrafficEnabledProperty);
            set => SetValue(IsTrafficEnabledProperty, value);
        }

        public CameraUpdate InitialCameraUpdate
        {
            get => (CameraUpdate)GetValue(InitialCameraUpdateProperty);
            set => SetValue(InitialCameraUpdateProperty, value);
        }

        /// <summary>Where the camera stands now: the initial camera until the map is moved.</summary>
        public CameraUpdate Camera => moved ?? InitialCameraUpdate;

        /// <summary>The last region moved to, with its radius.</summary>
        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// The animate argument is ignored and nothing moves on screen: the span and centre are
        /// only stored, whereas the package's map animates the move by default.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan, bool animate = true)
        {
            VisibleRegion = mapSpan;
            moved = new CameraUpdate(mapSpan.Center, Camera?.Zoom);
        }

        /// <summary>
        /// Only the target and zoom are stored, and VisibleRegion stays as it was, whereas on the
        /// package's map the visible region follows every camera move.
        /// </summary>
        public Task MoveCamera(CameraUpdate cameraUpdate)
        {
            moved = new CameraUpdate(cameraUpdate.Target, cameraUpdate.Zoom ?? Camera?.Zoom);
            return Task.CompletedTask;
        }
    }
}
