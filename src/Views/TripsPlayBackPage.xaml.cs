/*
 * Plays back a recorded trip in a popup: a map draws the planned route and its pins, then moves a
 * vehicle pin along it while a black line traces the distance covered and a progress bar advances.
 * The page does not drive the playback; it reacts to five static events of TripsPlayBackViewModel,
 * attaching handlers in the constructor, detaching them in OnDisappearing and attaching them again
 * in OnAppearing. Calculate or ResetMap must run before Update, because they build the route
 * polyline, the three pins with the vehicle pin first, and a fresh TracedPolyLine seeded with the
 * route's first point, which Update then extends.
 */
using System;
using System.Reflection;
using TorsaNor.Controls;
using TorsaNor.Models;
using TorsaNor.Utilities;
using TorsaNor.ViewModels;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TripsPlayBackPage : PopupPage
    {
        /// <summary>
        /// Hands the trip to the view model through the static SelectedTrip property, so that value
        /// is shared by every instance of this page rather than held per page.
        /// </summary>
        public TripsPlayBackPage(TripsModel TripDetail)
        {
            try
            {
                // Applies to the whole application, not only this page: from here on, named font
                // sizes on iOS no longer follow the system accessibility text size.
                Xamarin.Forms.Application.Current.On<iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
                InitializeComponent();

                // Handlers are attached to static view model events while the page is shown (see
                // OnDisappearing). The trip is assigned after the camera handler is attached and
                // before the route handlers are attached.
                TripsPlayBackViewModel.setInitiaCameraUpdate += SetZoomLevel;
                TripsPlayBackViewModel.SelectedTrip = TripDetail;
                TripsPlayBackViewModel.calcluateRoute += Calculate;
                TripsPlayBackViewModel.updateLocationPostion += Update;
                TripsPlayBackViewModel.updateProgressBar += UpdateProgressbar;
                TripsPlayBackViewModel.resetLocationPostion += ResetMap;
            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                // Only null-reference and invalid-operation failures are reported here; any other
                // exception from InitializeComponent or the event wiring reaches the code creating
                // the page.
                Utilities.HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Set by OnDisappearing and cleared by OnAppearing, it keeps the first OnAppearing from
        /// adding a second copy of each handler, which would make every event run twice.
        /// </summary>
        private bool handlersDetached;

        /// <summary>
        /// Attaches the handlers again when the page shows after OnDisappearing; the first time,
        /// the constructor has attached them already.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (handlersDetached)
            {
                handlersDetached = false;
                TripsPlayBackViewModel.setInitiaCameraUpdate += SetZoomLevel;
                TripsPlayBackViewModel.calcluateRoute += Calculate;
                TripsPlayBackViewModel.updateLocationPostion += Update;
                TripsPlayBackViewModel.updateProgressBar += UpdateProgressbar;
                TripsPlayBackViewModel.resetLocationPostion += ResetMap;
            }
        }

        /// <summary>
        /// The events are static: without this, a closed page stays alive and its handlers keep
        /// drawing on its old map at every tick of a later playback.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            handlersDetached = true;
            TripsPlayBackViewModel.setInitiaCameraUpdate -= SetZoomLevel;
            TripsPlayBackViewModel.calcluateRoute -= Calculate;
            TripsPlayBackViewModel.updateLocationPostion -= Update;
            TripsPlayBackViewModel.updateProgressBar -= UpdateProgressbar;
            TripsPlayBackViewModel.resetLocationPostion -= ResetMap;
        }

        /// <summary>
        /// The path the vehicle has covered, drawn in black over the route; Calculate and ResetMap
        /// replace it with a new line holding only the route's first point, and each Update appends
        /// one point.
        /// </summary>
        private Polyline TracedPolyLine = new Polyline();
        /// <summary>
        /// Handles one playback step: position is where the vehicle is now, while pos and list are
        /// not read here.
        /// </summary>
        private async void Update(Position position,
                                     int pos, System.Collections.Generic.List<Position> list)
        {
            try
            {
                // Calculate and ResetMap leave three pins, so a step runs then; with no pins the
                // route line is emptied instead, and with exactly one pin the step does nothing.
                if (map.Pins.Count != 1)
                {
                    // The vehicle pin is the first pin Calculate and ResetMap add, which is why
                    // FirstOrDefault picks it.
                    var pin = map.Pins.FirstOrDefault();

                    if (pin != null)
                    {
                        Stream streamIcon;
                        var assembly = GetType().GetTypeInfo().Assembly;
                        // The taxi icon is read again from the assembly's embedded resources on
                        // every step.
                        streamIcon = assembly.GetManifestResourceStream("TorsaNor.ic_taxi.png");
                        pin.Position = new Position(position.Latitude, position.Longitude);
                        pin.Icon = BitmapDescriptorFactory.FromStream(streamIcon);
                        await map.MoveCamera(CameraUpdateFactory.NewPosition(new Position(position.Latitude, position.Longitude)));


                        TracedPolyLine.StrokeColor = Color.FromHex("#000000");
                        TracedPolyLine.StrokeWidth = 5;

                        // The first polyline is the route, because it was added before the traced
                        // line; dropping its first point each step shortens the remaining route
                        // from the start while the traced line grows. For a 4-point route, after
                        // two steps the route holds its last 2 points and the traced line holds 3:
                        // the start plus two visited positions.
                        var preveousPosition = map.Polylines.FirstOrDefault().Positions.FirstOrDefault();
                        map.Polylines?.FirstOrDefault()?.Positions?.Remove(preveousPosition);

                        TracedPolyLine.Positions.Add(new Position(position.Latitude, position.Longitude));
                        // The traced line goes on the map at its first step, once it has two
                        // points; later steps only lengthen it.
                        if (!map.Polylines.Contains(TracedPolyLine))
                        {
                            map.Polylines.Add(TracedPolyLine);
                        }
                    }
                    else
                    {
                        // With no vehicle pin there is nothing to move, so only the route line's
                        // points are removed; the empty line stays in map.Polylines.
                        map.Polylines?.FirstOrDefault()?.Positions?.Clear();
                    }
                }
            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                HandleException.GlobalError(ex);
            }

        }

        /// <summary>
        /// Builds the map for a newly computed route: it clears the map, draws the list as a blue
        /// route line, centres a region on its first point and adds the vehicle, end and start
        /// pins. An empty list makes First() throw InvalidOperationException after the map is
        /// already cleared; the filter sends it to GlobalError and the map stays empty.
        /// </summary>
        private async void Calculate(List<Position> list)
        {
            try
            {
                map.Polylines.Clear();
                map.Pins.Clear();

                // Replacing the line drops the points traced in an earlier run, and since the new
                // line is not in map.Polylines yet, Update adds it on its first step.
                TracedPolyLine = new Polyline();
                Polyline polyline = new Polyline();
                polyline.StrokeWidth = 5;
                polyline.StrokeColor = Color.FromHex("#2596be");

                foreach (var position in list)
                {
                    polyline.Positions.Add(position);
                }
                // A 0.5-mile radius around the first point gives a view about one mile across.
                map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(polyline.Positions.First().Latitude, polyline.Positions.First().Longitude), Distance.FromMiles(0.5)));
                TracedPolyLine.Positions.Add(new Position(polyline.Positions.First().Latitude, polyline.Positions.First().Longitude));


                map.Polylines.Add(polyline);


                Stream vehicleIcon;
                Stream endPinIcon;
                Stream startPinIcon;

                var assembly = GetType().GetTypeInfo().Assembly;


                vehicleIcon = assembly.GetManifestResourceStream("TorsaNor.ic_taxi.png");

                // Added first so that Update finds it with FirstOrDefault; it starts on the
                // route's first point, at the same place as the start pin.
                Pin vehiclePin = new Pin { Type = PinType.Place, Position = new Position(polyline.Positions.First().Latitude, polyline.Positions.First().Longitude), Label = "First", Address = "First", Tag = string.Empty, Icon = BitmapDescriptorFactory.FromStream(vehicleIcon) };
                map.Pins.Add(vehiclePin);

                endPinIcon = assembly.GetManifestResourceStream("TorsaNor.ic_pinend.png");
                // The end pin sits on the route's last point, so for a one-point route all three
                // pins coincide.
                Pin endPin = new Pin { Type = PinType.Place, Position = new Position(polyline.Positions.Last().Latitude, polyline.Positions.Last().Longitude), Label = "Last", Address = "Last", Tag = string.Empty, Icon = BitmapDescriptorFactory.FromStream(endPinIcon) };

                map.Pins.Add(endPin);

                startPinIcon = assembly.GetManifestResourceStream("TorsaNor.ic_pinstart.png");
                Pin startPin = new Pin { Type = PinType.Place, Position = new Position(polyline.Positions.First().Latitude, polyline.Positions.First().Longitude), Label = "First", Address = "First", Tag = string.Empty, Icon = BitmapDescriptorFactory.FromStream(startPinIcon) };
                map.Pins.Add(startPin);
            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                HandleException.GlobalError(ex);
            }
        }
        /// <summary>
        /// Rebuilds the same map as Calculate, but synchronously, with the route added before the
        /// camera moves and the start pin typed Generic instead of Place. The pin order is the
        /// same, so Update again finds the vehicle pin first.
        /// </summary>
        private void ResetMap(List<Position> list)
        {
            try
            {
                map.Polylines.Clear();
                map.Pins.Clear();

                TracedPolyLine = new Polyline();
                Polyline polyline = new Polyline();
                polyline.StrokeWidth = 5;
                polyline.StrokeColor = Color.FromHex("#2596be");

                foreach (var position in list)
                {
                    polyline.Positions.Add(position);
                }

                map.Polylines.Add(polyline);
                TracedPolyLine.Positions.Add(new Position(polyline.Positions.First().Latitude, polyline.Positions.First().Longitude));
                map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(polyline.Positions[0].Latitude, polyline.Positions[0].Longitude), Distance.FromMiles(0.5)));

                {
                    Stream vehicleIcon;
                    Stream endPinIcon;
                    Stream startPinIcon;

                    var assembly = GetType().GetTypeInfo().Assembly;

                    vehicleIcon = assembly.GetManifestResourceStream("TorsaNor.ic_taxi.png");

                    Pin vehiclePin = new Pin { Type = PinType.Place, Position = new Position(polyline.Positions.First().Latitude, polyline.Positions.First().Longitude), Label = "First", Address = "First", Tag = string.Empty, Icon = BitmapDescriptorFactory.FromStream(vehicleIcon) };
                    map.Pins.Add(vehiclePin);

                    endPinIcon = assembly.GetManifestResourceStream("TorsaNor.ic_pinend.png");
                    Pin endPin = new Pin { Type = PinType.Place, Position = new Position(polyline.Positions.Last().Latitude, polyline.Positions.Last().Longitude), Label = "Last", Address = "Last", Tag = string.Empty, Icon = BitmapDescriptorFactory.FromStream(endPinIcon) };

                    map.Pins.Add(endPin);

                    startPinIcon = assembly.GetManifestResourceStream("TorsaNor.ic_pinstart.png");
                    Pin startPin = new Pin { Type = PinType.Generic, Position = new Position(polyline.Positions.First().Latitude, polyline.Positions.First().Longitude), Label = "First", Address = "First", Tag = string.Empty, Icon = BitmapDescriptorFactory.FromStream(startPinIcon) };
                    map.Pins.Add(startPin);
                }
            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Animates the bar from its current value to val over 500 ms at constant speed;
        /// ProgressBar progress is a fraction from 0 to 1. The returned task is not awaited, so a
        /// new call can start before the last animation ends.
        /// </summary>
        public void UpdateProgressbar(double val)
        {
            myprogress.ProgressTo(val, 500, Easing.Linear);
        }
        /// <summary>
        /// Sets only the camera the map uses when it is first shown: target at the given point,
        /// zoom 13, bearing 30 degrees and tilt 60 degrees.
        /// </summary>
        private async void SetZoomLevel(double latitue, double longitude)
        {
            map.InitialCameraUpdate = CameraUpdateFactory.NewCameraPosition(new CameraPosition(new Position(latitue, longitude), 13, 30, 60));
        }
        /// <summary>
        /// Centres a half-mile region on the device location, asking for medium accuracy within 10
        /// seconds; a null location leaves the map as it is.
        /// </summary>
        private async Task GetCurrentLocation()
        {
            try
            {
                var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                var cts = new CancellationTokenSource();
                var location = await Geolocation.GetLocationAsync(request, cts.Token);

                if (location != null)
                {
                    map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(location.Latitude, location.Longitude), Distance.FromMiles(0.5)));
                }

                await Task.Delay(36566694);
            }
            // Catch different exceptions
            catch (FeatureNotSupportedException fnsEx)
            {

                // An unsupported feature, disabled location services and a denied permission each
                // go to the same GlobalError handler, as does any other exception.
                HandleException.GlobalError(fnsEx);
            }
            catch (FeatureNotEnabledException fneEx)
            {
                // Handle not enabled on device exception
                HandleException.GlobalError(fneEx);
            }
            catch (PermissionException pEx)
            {
                HandleException.GlobalError(pEx);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }

        }
    }
}
