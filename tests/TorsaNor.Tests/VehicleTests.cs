/*
 * Checks the vehicle screens for an owner with one vehicle and one device: viewing and editing
 * vehicle info, adding a vehicle, and activating a device by code. Forms are reached from the
 * dashboard or through Settings in the menu. Each submit is confirmed by an alert whose answer
 * returns to the dashboard, or leaves the form open on refusal or when offline. A relaunch shows
 * what the server stored, and with two vehicles the app starts on the vehicle list.
 */
using System.Threading.Tasks;
using TorsaNor.Host;
using Xunit;
using R = TorsaNor.InnovativeResource.InnovativeResource;

namespace TorsaNor.Tests
{
    /// <summary>Vehicle info, adding a vehicle and activating a device, from the dashboard and its menu.</summary>
    public class VehicleTests : PhoneTest
    {
        /// <summary>
        /// The only device in the account at the start, so the device picker lists it alone until
        /// activation adds NewDevice.
        /// </summary>
        private const string OliviasDevice = "356938035643809";
        private const string NewDevice = "356938035643866";   // activation code NEW10051

        /// <summary>
        /// Goes to the menu, then Settings, then the named entry, and returns the screen that entry
        /// opens.
        /// </summary>
        private Screen OpenFromSettings(string entry)
        {
            Phone.Tap("[tap] menu");
            Phone.Tap("[tap] Settings");
            return Phone.Tap("[tap] " + entry);
        }

        [Fact]
        public void VehicleInfoShowsTheVehicleAndSavesChanges()
        {
            SignInToDashboard();
            var info = Phone.Tap("[tap] Vehicle Info");
            Assert.Equal("VehicleUpdatePage", PageOf(info));
            // Device and owner rows are matched only up to the bracket after two spaces, so what
            // follows inside it is not checked. Each label doubles as the failure message.
            foreach (var shown in new[] { "Name: Olivia's truck", "VIN: 1FTEW1EP5KFA10001", "Year: 2019", "Make: Ford", "Model: F-150", "Odometer: 48210.5", ": " + OliviasDevice + "  (", ": Olivia Owner  (" })
            {
                Assert.True(info.Shows(shown), shown);
            }

            Phone.Type("[entry] Year", "2020");
            Phone.Type("[entry] Make", "Chevrolet");
            Phone.Type("[entry] Model", "Express");
            Phone.Type("[entry] Odometer", "50000.5");
            // The driver picker is found by its resource key rather than an entry label.
            Phone.Pick(R.DriverListKey, "Marco Owner");
            AssertAlert(Phone.Tap("[button] Update"), R.AfterVehicleUpdateMessage);
            Assert.Equal("MasterContainerPage", PageOf(Answer()));

            // The menu header is built from year, make and model, so it shows the edited values
            // after the update.
            Assert.True(Phone.Tap("[tap] menu").Shows("2020 Chevrolet Express"));
            info = Phone.Tap("[tap] Vehicle Info");
            Assert.True(info.Shows("Make: Chevrolet") && info.Shows("Odometer: 50000.5") && info.Shows(": Marco Owner  ("));
        }

        [Fact]
        public void AddAVehicleReopensTheDashboardWithItInTheAccount()
        {
            SignInToDashboard();
            var form = OpenFromSettings("Add a Vehicle");
            Assert.Equal("AddavehiclePage", PageOf(form));
            // A picker reads as its key followed by its options, separated by bars and in order.
            Assert.True(form.Shows($"({R.DeviceListKey} | {OliviasDevice})"));
            Assert.True(form.Shows($"({R.DriverListKey} | Olivia Owner | Marco Owner)"));

            Phone.Type("[entry] Name", "Family car");
            Phone.Type("[entry] Make", "Toyota");
            Phone.Type("[entry] Model", "Camry");
            Phone.Type("[entry] Year", "2018");
            Phone.Pick(R.DriverListKey, "Marco Owner");
            AssertAlert(Phone.Tap("[button] Add vehicle"), R.AfterVehicleAddedMessage);
            Assert.Equal("MasterContainerPage", PageOf(Answer()));
            // The dashboard stays on the vehicle it showed, now one of two.
            Assert.True(Phone.Tap("[tap] menu").Shows("[tap] 2019 Ford F-150 · dropdown.png"));

            // With two vehicles, the relaunch stops at the vehicle list, where the new car is
            // listed by year, make and model.
            Assert.Equal("ToggleVehicle", PageOf(Launch()));
            Phone.Tap("[tap] 2018 Toyota Camry");
            var info = Phone.Tap("[tap] Vehicle Info");
            Assert.True(info.Shows("Name: Family car") && info.Shows(": Marco Owner  ("));
        }

        [Fact]
        public void AnActivatedDeviceCanBeFittedToANewVehicle()
        {
            SignInToDashboard();
            Assert.Equal("ActivateNewDevicePage", PageOf(OpenFromSettings("Activate a Device")));
            Phone.Type("[entry] Enter Activation Code", "NEW10051");
            AssertAlert(Phone.Tap("[button] Activate"), R.AfterDeviceActivationMessage);
            Assert.Equal("MasterContainerPage", PageOf(Answer()));

            // The device comes with the configuration, which the next start reads.
            Launch();
            // The new device is listed after Olivia's, and picking it below fits it to the new
            // vehicle.
            Assert.True(OpenFromSettings("Add a Vehicle").Shows($"({R.DeviceListKey} | {OliviasDevice} | {NewDevice})"));
            Phone.Type("[entry] Name", "Weekend car");
            Phone.Pick(R.DeviceListKey, NewDevice);
            AssertAlert(Phone.Tap("[button] Add vehicle"), R.AfterVehicleAddedMessage);
            Answer();

            Launch();
            Phone.Tap("[tap] Weekend car");
            Assert.True(Phone.Tap("[tap] Vehicle Info").Shows(": " + NewDevice + "  ("));
        }

        [Fact]
        public void ActivationNeedsACodeTheServerKnows()
        {
            SignInToDashboard();
            OpenFromSettings("Activate a Device");
            // The empty-code error appears only after an attempt, not when the page opens.
            Assert.False(Phone.Read().Shows(R.EnterActivationCodeRegistration));
            Assert.True(Phone.Tap("[button] Activate").Shows(R.EnterActivationCodeRegistration));

            Phone.Type("[entry] Enter Activation Code", "BOGUS123");
            // An unknown code passes the page's own check, and the server's text is shown.
            AssertAlert(Phone.Tap("[button] Activate"), "No device has this activation code.");
            Assert.Equal("ActivateNewDevicePage", PageOf(Answer()));
            Assert.Equal("MasterContainerPage", PageOf(Phone.Tap("ic_cancel.png")));
        }

        [Fact]
        public void OfflineNothingIsActivatedOrAdded()
        {
            SignInToDashboard();
            OpenFromSettings("Activate a Device");
            Phone.Type("[entry] Enter Activation Code", "NEW10051");
            Phone.Do("network off");
            // Offline, the activation alert leaves the page open for another try.
            Assert.Equal("ActivateNewDevicePage", PageOf(AnswerOfflineAlert(Phone.Tap("[button] Activate"))));
            Phone.Tap("ic_cancel.png");

            Phone.Tap("[tap] menu");
            // This time Add a Vehicle is opened straight from the menu rather than through
            // Settings.
            Phone.Tap("[tap] Add a Vehicle");
            Answer();   // the driver list could not be fetched
            Phone.Type("[entry] Name", "Family car");
            Assert.Equal("AddavehiclePage", PageOf(AnswerOfflineAlert(Phone.Tap("[button] Add vehicle"))));
        }

        [Fact]
        public async Task AFailedAddLeavesTheFormUsable()
        {
            SignInToDashboard();
            OpenFromSettings("Add a Vehicle");
            Phone.Type("[entry] Name", "Family car");
            // Stopping the server, rather than switching the network off, makes the request itself
            // fail. The button must not stay marked busy afterwards.
            await Server.StopAsync();
            Assert.False(Phone.Tap("[button] Add vehicle").Shows("(busy)"));
        }

        [Fact]
        public void VehicleFormsShowTheServersRefusalAndKeepTheVehicle()
        {
            SignInToDashboard();
            Phone.Tap("[tap] Vehicle Info");
            Phone.Type("[entry] Name", "");
            // An empty name is refused with the name message, and answering it returns to the
            // form, not the dashboard.
            AssertAlert(Phone.Tap("[button] Update"), R.EnterName);
            Assert.Equal("VehicleUpdatePage", PageOf(Answer()));
            Assert.Equal("MasterContainerPage", PageOf(Phone.Tap("ic_cancel.png")));
            Assert.True(Phone.Tap("[tap] Vehicle Info").Shows("Name: Olivia's truck"));
            Phone.Tap("ic_cancel.png");

            OpenFromSettings("Add a Vehicle");
            Phone.Type("[entry] Make", "Toyota");
            AssertAlert(Phone.Tap("[button] Add vehicle"), R.EnterName);
            Assert.Equal("AddavehiclePage", PageOf(Answer()));
            Phone.Tap("ic_cancel.png");
            // No dropdown icon means the account still has one vehicle, so the refused add stored
            // nothing.
            Assert.False(Phone.Tap("[tap] menu").Shows("dropdown.png"));
        }
    }
}
