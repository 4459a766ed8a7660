/*
 * Shows a Google map with one red pin at the device position that GetLocationService returns, plus
 * a hamburger button and a popup for map type and traffic. On construction it fetches that
 * position once, keeps the reading in the static ConstantsFiels fields, turns it into a street
 * address and centres the map on it. Later positions come in through the view model's refreshMp
 * delegate, and UpdateLocationOnMap redraws the pin the same way. The isFlyoutOpen flag is shared
 * by a MessagingCenter subscription and the hamburger tap, and each one flips the flag and the
 * hamburger's left margin. Handlers pass caught exceptions to HandleException.GlobalError.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using TorsaNor.Services;
using TorsaNor.Models;
using Xamarin.Essentials;
using System.Linq;
using TorsaNor.Utilities;
using TorsaNor.InnovativeResource;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContainerMainPage : ContentView
    {
        #region public events

        /// <summary>
        /// Raised only by OnMenuTapped, which passes on its own sender and arguments unchanged, so
        /// subscribers decide what a toggle does.
        /// </summary>
        public event EventHandler ToggleMenu;

        #endregion

        #region private bool

        /// <summary>
        /// The hamburger's idea of whether the flyout is open, starting false. Nothing reads the
        /// flyout itself: only the message handler and the tap below flip it.
        /// </summary>
        bool isFlyoutOpen = false;

        #endregion
        public ContainerMainPage()
        {
            // This applies to the current Application, not just this view, so named font sizes on
            // every iOS page stop following the accessibility text size.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Xamarin.Forms.Application.Current.On<iOS>(), false);
            InitializeComponent();
            // Hidden at start, shown by MapSetting_Clicked and hidden again by the map-type and
            // close buttons.
            PopUp.IsVisible = false;

            // This is async void, so the constructor does not wait for it; it catches its own
            // exceptions.
            ShowDeviceLocation();

            // Any string message sent with this key flips the flag, and the payload is ignored.
            // Starting from false, the first message sets a left margin of 20 and the flag to
            // true, and the next one sets the margin back to 5 and the flag to false.
            MessagingCenter.Subscribe<string>(this, InnovativeResource.InnovativeResource.SetMenuMarginKey, (res) => {
                if (isFlyoutOpen)
                {

                    Hamburger.Margin = new Thickness(5,5,5,5);

                }
                else
                {
                    Hamburger.Margin = new Thickness(20,5,5,5);
                }
                isFlyoutOpen = !isFlyoutOpen;
            });

            // This is a static event: the newest page, the one shown, takes it over, so an
            // earlier page is neither kept reachable nor updated.
            ViewModels.ContainerMainViewModel.refreshMp = UpdateLocationOnMap;
            // A tap flips the same flag as the message, so a tap followed by a message puts the
            // margin back to 5.
            Hamburger.GestureRecognizers
           .Add(new TapGestureRecognizer()
           {
               Command = new Command(() => {
                   if (isFlyoutOpen)
                   {

                       Hamburger.Margin = new Thickness(5, 5, 5, 5);

                   }
                   else
                   {
                       Hamburger.Margin = new Thickness(20, 5, 5, 5);
                   }
                   isFlyoutOpen = !isFlyoutOpen;
               })
           });
        }

        /// <summary>
        /// Callers cannot await this method, so it catches its own exceptions. ConfigureAwait(true)
        /// resumes on the captured context, so the pin and map updates below run there.
        /// </summary>
        public async void ShowDeviceLocation()
        {
            try
            {
                var Labeladdress = "";
                DeviceLocationResponseModel deviceLocation = await GetLocationService.GetLocation().ConfigureAwait(true);

                // When Device is null, nothing is stored and no pin is drawn. A null response
                // throws NullReferenceException on this line, and the first catch handles it.
                if (deviceLocation.Device != null)
                {
                    // The reading is stored before geocoding. GetPlacemarks returns null instead
                    // of throwing, so these values are set whether or not an address is found.
                    ConstantsFiels.OldLatitude = deviceLocation.Device.Latitude;
                    ConstantsFiels.OldLongitude = deviceLocation.Device.Longitude;
                    ConstantsFiels.OldReceivedAt = deviceLocation.Device.ReceivedAt;
                    ConstantsFiels.OldReceivedAtPrecise = deviceLocation.Device.ReceivedAtPrecise;

                    var placemarks = await GetPlacemarks(deviceLocation.Device.Latitude, deviceLocation.Device.Longitude);

                    var placemark = placemarks?.FirstOrDefault();
                    if (placemark != null)
                    {
                        // Parts are joined with ", ", and a null part adds nothing: Thoroughfare
                        // "Main St", Locality null and AdminArea "State" give "Main St, , State".
                        Labeladdress = placemark.Thoroughfare + ", " + placemark.Locality + ", " + placemark.AdminArea;
                    }
                    // The label is the resource prefix followed by ReceivedAt's string form. The
                    // address is empty when no placemark was found.
                    Pin pin = new Pin
                    {
                        Icon = BitmapDescriptorFactory.DefaultMarker(Color.Red),
                        Type = PinType.Place,
                        Label = InnovativeResource.InnovativeResource.PinTimeStampKey + deviceLocation.Device.ReceivedAt,
                        Address = Labeladdress,
                        Position = new Position(deviceLocation.Device.Latitude, deviceLocation.Device.Longitude),
                        ZIndex = 1,
                        IsDraggable = true
                    };
                    // Pins are added here without clearing, unlike UpdateLocationOnMap, which
                    // clears them first.
                    map.Pins.Add(pin);

                    map.SelectedPin = pin;

                    // Centres on the pin with a 5000 m radius, so about 10 km across, and animates
                    // the move.
                    map.MoveToRegion(MapSpan.FromCenterAndRadius(pin.Position, Distance.FromMeters(5000)), true);
                }

            }

            catch (NullReferenceException ex)
            {
                HandleException.GlobalError(ex);
            }
            catch (System.InvalidOperationException ex)
            {
                HandleException.GlobalError(ex);
            }
            catch (Exception ex)
            {
                // The location request failed, for example on a network error.
                HandleException.GlobalError(ex);
            }

        }

        /// <summary>
        /// The places at the position, or null where there is no geocoder or it cannot be reached:
        /// the pin then goes up without an address.
        /// </summary>
        private static async Task<IEnumerable<Placemark>> GetPlacemarks(double latitude, double longitude)
        {
            try
            {
                return await Geocoding.GetPlacemarksAsync(latitude, longitude);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
                return null;
            }
        }

        /// <summary>
        /// Reached through ContainerMainViewModel.refreshMp with each new reading. Unlike
        /// ShowDeviceLocation, it does not write to ConstantsFiels. It catches only
        /// NullReferenceException and InvalidOperationException, and GetPlacemarks handles
        /// geocoding errors itself.
        /// </summary>
        public async void UpdateLocationOnMap(Models.Device deviceLocation)
        {
            try
            {
                // Cleared before the geocoding await, so the map shows no pin until the lookup
                // returns or fails.
                map.Pins.Clear();
                var Labeladdress = "";

                // A null deviceLocation throws here, after the pins were cleared, so the map is
                // left empty.
                var placemarks = await GetPlacemarks(deviceLocation.Latitude, deviceLocation.Longitude);

                var placemark = placemarks?.FirstOrDefault();
                if (placemark != null)
                {
                    Labeladdress = placemark.Thoroughfare + ", " + placemark.Locality + ", " + placemark.AdminArea;
                }
                Pin pin = new Pin
                {
                    Icon = BitmapDescriptorFactory.DefaultMarker(Color.Red),
                    Type = PinType.Place,
                    Label = InnovativeResource.InnovativeResource.PinTimeStampKey + deviceLocation.ReceivedAt,
                    Address = Labeladdress,
                    Position = new Position(deviceLocation.Latitude, deviceLocation.Longitude),
                    ZIndex = 1,
                    IsDraggable = true
                };
                map.Pins.Add(pin);

                map.SelectedPin = pin;

                map.MoveToRegion(MapSpan.FromCenterAndRadius(pin.Position, Distance.FromMeters(5000)), true);
            }
            catch (NullReferenceException ex)
            {
                HandleException.GlobalError(ex);
            }
            catch (System.InvalidOperationException ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Only passes the event on to ToggleMenu. It does not change isFlyoutOpen or the hamburger
        /// margin.
        /// </summary>
        void OnMenuTapped(object sender, EventArgs e)
        {
            ToggleMenu?.Invoke(sender, e);
        }

        /// <summary>
        /// Only opens the popup. The map type changes when one of the three buttons below is
        /// chosen.
        /// </summary>
        void MapSetting_Clicked(object sender, EventArgs e)
        {
            try
            {
                PopUp.IsVisible = true;

            }
            catch (NullReferenceException ex)
            {
                HandleException.GlobalError(ex);
            }
            catch (System.InvalidOperationException ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Street view. Each map-type handler also closes the popup, so one choice sets the type
        /// and dismisses it.
        /// </summary>
        void Map_Clicked(object sender, EventArgs e)
        {
            try
            {
                map.MapType = MapType.Street;
                PopUp.IsVisible = false;

            }
            catch (NullReferenceException ex)
            {
                HandleException.GlobalError(ex);
            }
            catch (System.InvalidOperationException ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Satellite imagery without road labels.
        /// </summary>
        void Satellite_Clicked(object sender, EventArgs e)
        {
            try
            {
                map.MapType = MapType.Satellite;
                PopUp.IsVisible = false;
                
            }
            catch (NullReferenceException ex)
            {
                HandleException.GlobalError(ex);
            }
            catch (System.InvalidOperationException ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Satellite imagery with road and place labels.
        /// </summary>
        void Hybrid_Clicked(object sender, EventArgs e)
        {
            try
            {
                map.MapType = MapType.Hybrid;
                PopUp.IsVisible = false;

            }
            catch (NullReferenceException ex)
            {
                HandleException.GlobalError(ex);
            }
            catch (System.InvalidOperationException ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Closes the popup and leaves the map type unchanged.
        /// </summary>
        void OnClosePopUp_Clicked(object sender, EventArgs e)
        {
            try
            {
                PopUp.IsVisible = false;

            }
            catch (NullReferenceException ex)
            {
                HandleException.GlobalError(ex);
            }
            catch (System.InvalidOperationException ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        /// <summary>
        /// Traffic follows the switch's current state, which it reads from the control rather than
        /// from e.Value.
        /// </summary>
        void Trafficswitch_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                if (trafficswitch.IsToggled == true)
                {
                    map.IsTrafficEnabled = true;
                }
                else
                {
                    map.IsTrafficEnabled = false;
                }

            }
            catch (NullReferenceException ex)
            {
                HandleException.GlobalError(ex);
            }
            catch (System.InvalidOperationException ex)
            {
                HandleException.GlobalError(ex);
            }
        }
    }


}
