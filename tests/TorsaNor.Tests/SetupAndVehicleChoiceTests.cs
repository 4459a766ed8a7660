/*
 * Drives a scripted phone through first-time setup for a user with one pending device, and through
 * vehicle choice for a user with two vehicles. Each test acts on the screen through Phone by
 * tapping, typing, picking, switching and turning the network off. It then reads back the page
 * name, alerts and visible items. Launch restarts the app, so a test that expects nothing saved
 * relaunches and checks that setup opens again.
 */
using TorsaNor.Host;
using Xunit;
using R = TorsaNor.InnovativeResource.InnovativeResource;

namespace TorsaNor.Tests
{
    /// <summary>First-time setup of a new user, and choosing the current vehicle.</summary>
    public class SetupAndVehicleChoiceTests : PhoneTest
    {
        /// <summary>
        /// Shown in the setup picker before the account has a vehicle; after setup it becomes the
        /// vehicle name in the menu header.
        /// </summary>
        const string PendingDevice = "Device 356938035643833";
        const string Civic = "2021 Honda Civic";
        const string Rav4 = "2018 Toyota RAV4";

        /// <summary>The switch in the given column (1 e-mail, 2 push, 3 SMS) of an alert's row.</summary>
        ScreenItem AlertSwitch(string alert, int column) => Phone.Read()[Phone.Read().Find(alert).Number + column];

        /// <summary>
        /// Time items are addressed by offset from the first one found, so 0 is the window's start
        /// and 1 the item right after it. If the first time item is number 12, SetTime(1, "21:00")
        /// types into item 13.
        /// </summary>
        void SetTime(int which, string time)
        {
            var number = Phone.Read().Find("[time]").Number + which;
            Phone.Do($"type {number} {time}");
        }

        Screen Continue() => Phone.Tap("[button] Continue");

        [Fact]
        public void FirstTimeSetupIsSentAndTheServerKeepsIt()
        {
            var screen = SignIn(Nina, NinaPassword);
            Assert.Equal("FirstTimeSetupPage", PageOf(screen));
            Assert.Contains(PendingDevice, screen.Find("[picker] Select a vehicle").Text);

            Phone.Pick("[picker] Select a vehicle", PendingDevice);
            SetTime(0, "7:30");
            SetTime(1, "21:00");
            Phone.Type("[entry] -", "70");
            Phone.Type("[entry] E-mail verification code", "482913");
            Phone.Type("[entry] Phone verification code", "730215");
            // Each pair is an alert row and a column (1 e-mail, 2 push, 3 SMS). Toggling once
            // turns each one on, as the profile checks below show, while Movement started by push
            // and Speeding by e-mail stay off.
            foreach (var (alert, column) in new[] { ("Movement started", 1), ("Geofence exited (permanent)", 3), ("Glass break", 2) })
            {
                Phone.Do("switch " + AlertSwitch(alert, column).Number);
            }
            // Everything on the page goes out in one submit, and the confirmation alert must be
            // answered before the next page appears.
            AssertAlert(Continue(), R.AfterUpdateFirstTimeSetupMessageKey);

            // The picked device is now the account's one vehicle: the dashboard opens for it, under the guide.
            Assert.Equal("GuidePageWelcome", PageOf(Answer()));
            Phone.Tap("cancel_white.png");
            Assert.True(Phone.Tap("[tap] menu").Shows("[tap] " + PendingDevice));

            // The server now counts the setup as done, and the alert choices come back in the profile.
            Assert.Equal("MasterContainerPage", PageOf(Launch()));
            Phone.Tap("[tap] menu");
            Phone.Tap("[tap] Profile");
            Assert.Equal("[switch on]", AlertSwitch("Movement started", 1).Text);
            Assert.Equal("[switch off]", AlertSwitch("Movement started", 2).Text);
            Assert.Equal("[switch on]", AlertSwitch("Geofence exited (permanent)", 3).Text);
            Assert.Equal("[switch on]", AlertSwitch("Glass break", 2).Text);
            Assert.Equal("[switch off]", AlertSwitch("Speeding", 1).Text);
        }

        [Fact]
        public void FirstTimeSetupAsksForAVehicleThenAWindowOrSpeedLimitAndShowsRefusals()
        {
            SignIn(Nina, NinaPassword);
            Assert.True(Continue().Shows(R.FTSVehicleSelectErrorKey));

            Assert.False(Phone.Pick("[picker] Select a vehicle", PendingDevice).Shows(R.FTSVehicleSelectErrorKey));

            // Both ends of the window untouched (midnight) and no speed limit: nothing to notify by.
            Assert.True(Continue().Shows(R.FTSAccountValidationKey));

            // A wrong code gets past the page; the server's refusal is shown and nothing is saved.
            Phone.Type("[entry] -", "70");
            // Only a wrong e-mail code is given and the phone code is left empty; the refusal
            // message must mention a verification code.
            Phone.Type("[entry] E-mail verification code", "111111");
            var screen = Continue();
            Assert.Equal(R.AlertMessageHeader, screen.Alert.Title);
            Assert.Contains("verification code", screen.Alert.Message);
            Assert.Equal("FirstTimeSetupPage", PageOf(Answer()));
            // Relaunching still opens setup, so the refused attempt was not stored.
            Assert.Equal("FirstTimeSetupPage", PageOf(Launch()));
        }

        [Fact]
        public void OfflineFirstTimeSetupIsNotTakenAsDone()
        {
            SignIn(Nina, NinaPassword);
            Phone.Pick("[picker] Select a vehicle", PendingDevice);
            Phone.Type("[entry] -", "70");
            // The network goes off after the form is filled, so only the submit fails; after the
            // offline alert the page stays on setup.
            Phone.Do("network off");
            Assert.Equal("FirstTimeSetupPage", PageOf(AnswerOfflineAlert(Continue())));
        }

        [Fact]
        public void CancellingFirstTimeSetupOpensTheDashboardWithoutSaving()
        {
            SignIn(Nina, NinaPassword);
            // The cancel icon skips setup, and the relaunch below still lands on setup, so
            // skipping does not mark it done.
            Assert.Equal("MasterContainerPage", PageOf(Phone.Tap("[tap] ic_cancel.png")));
            Assert.Equal("FirstTimeSetupPage", PageOf(Launch()));
        }

        [Fact]
        public void TheVehicleChoiceFiltersByNameAndOpensTheChosenVehicle()
        {
            var screen = SignIn(Tom, TomPassword);
            Assert.True(screen.Shows(Civic) && screen.Shows(Rav4));

            // Filtering ignores case, since "toy" matches "Toyota". A term that matches nothing
            // empties the list, and an empty term restores both vehicles.
            screen = Phone.Type("[search] Search Vehicle", "toy");
            Assert.True(screen.Shows(Rav4));
            Assert.False(screen.Shows(Civic));
            Assert.False(Phone.Type("[search] Search Vehicle", "xyz").Shows(Rav4));
            Assert.True(Phone.Type("[search] Search Vehicle", "").Shows(Civic));

            // Choosing a vehicle opens the guide first; closing it shows that vehicle's dashboard.
            Assert.Equal("GuidePageWelcome", PageOf(Phone.Tap("[tap] " + Rav4)));
            screen = Phone.Tap("cancel_white.png");
            // The RAV4 is armed, its device is at its own position, and its battery is low.
            Assert.True(screen.Shows("[tap] " + R.DisArmText));
            Assert.True(screen.Shows("pin " + R.PinTimeStampKey) && screen.Shows("at 33.49417,-111.92605"));
            screen = Phone.Tap("[tap] menu");
            Assert.True(screen.Shows("[tap] " + Rav4) && screen.Shows("18%"));
        }

        [Fact]
        public void TheMenuHeaderOpensTheVehicleListWhichSwitchesOrKeepsTheVehicle()
        {
            SignIn(Tom, TomPassword);
            Phone.Tap("[tap] " + Rav4);
            Phone.Tap("cancel_white.png");
            Phone.Tap("[tap] menu");
            // In the menu the current vehicle's name is the header, and tapping it opens the
            // vehicle list.
            Assert.Equal("VehicleListPage", PageOf(Phone.Tap("[tap] " + Rav4)));

            // Cancel goes back to the dashboard of the same vehicle.
            Phone.Tap("[tap] ic_cancel.png");
            Assert.True(Phone.Tap("[tap] menu").Shows("[tap] " + Rav4));

            Phone.Tap("[tap] " + Rav4);
            var screen = Phone.Type("[search] Search Vehicle", "hon");
            Assert.True(screen.Shows(Civic));
            Assert.False(screen.Shows(Rav4));
            screen = Phone.Tap("[tap] " + Civic);
            Assert.Equal("MasterContainerPage", PageOf(screen));
            // The Civic offers the arm action where the RAV4 offered disarm, so the dashboard
            // reloaded the state of the newly chosen vehicle.
            Assert.True(screen.Shows("[tap] " + R.ArmText));
            Assert.True(screen.Shows("at 33.42551,-111.94001"));
            screen = Phone.Tap("[tap] menu");
            Assert.True(screen.Shows("[tap] " + Civic) && screen.Shows("85%"));
        }
    }
}
