/*
 * Exercises the dashboard end to end on the simulated phone. Each test signs in, moves through
 * screens by tapping items found by their printed text, and checks what that screen prints, which
 * page opens, which alert appears, what the server recorded and which address reached the browser.
 * Dashboard and SignInToDashboard bring a test to the map. Pin reads the map's pin line, HasBadge
 * looks for the unread counter, and Browsed catches the browser event around an action. Every tap
 * returns the screen that follows it, so each assertion reads the result of the step just taken,
 * and some tests depend on wall-clock seconds.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using TorsaNor.Host;
using TorsaNor.Utilities;
using Xamarin.Forms;
using Xunit;
using R = TorsaNor.InnovativeResource.InnovativeResource;

namespace TorsaNor.Tests
{
    /// <summary>The dashboard: its map and badge, the flyout menu, and the vehicle commands of the bottom sheet.</summary>
    public class DashboardTests : PhoneTest
    {
        const string Dana = "dana.dealer@example.com";
        const string DanaPassword = "Dealer#2024x";

        /// <summary>Signs in with several vehicles, picks one and skips the guide.</summary>
        Screen Dashboard(string email, string password, string vehicle)
        {
            SignIn(email, password);
            Phone.Tap("[tap] " + vehicle);
            return Phone.Tap("cancel_white.png");
        }

        /// <summary>
        /// Tests compare whole pin lines, such as "pin &lt;timestamp&gt; | 33.4484°N, 112.0740°W,
        /// Northern Hemisphere at 33.44838,-112.07404 (selected)", so a new time, address or
        /// position makes two readings differ.
        /// </summary>
        static string Pin(Screen screen) => screen.Find("pin ").Text;

        /// <summary>
        /// The whole item text must be "[tap] " followed by digits or "99+": "[tap] 3" counts as a
        /// badge, but "[tap] Locate" or "[tap] 3 new" does not.
        /// </summary>
        static bool HasBadge(Screen screen) => screen.Items.Any(i => Regex.IsMatch(i.Text, @"^\[tap\] (\d+|99\+)$"));

        /// <summary>Does what is given and answers the address the app handed to the browser meanwhile.</summary>
        static Uri Browsed(Action action)
        {
            Uri opened = null;
            Action<Uri> seen = uri => opened = uri;
            Xamarin.Essentials.Browser.Opened += seen;
            try
            {
                action();
            }
            finally
            {
                Xamarin.Essentials.Browser.Opened -= seen;
            }
            return opened;
        }

        [Fact]
        public void TheDashboardPinsTheLastFixCountsUnreadAndSwitchesTheMap()
        {
            var screen = SignInToDashboard();
            Assert.StartsWith($"pin {R.PinTimeStampKey}", Pin(screen));
            Assert.EndsWith("| 33.4484°N, 112.0740°W, Northern Hemisphere at 33.44838,-112.07404 (selected)", Pin(screen));
            // Three of Olivia's five notifications are unread.
            Assert.Contains(screen.Items, i => i.Text == "[tap] 3");

            // The settings dialog is reopened before every change. Traffic is switched on once,
            // and the later Hybrid and Map choices must keep it, with Map giving Street.
            Phone.Tap("ic_mapDetailPage");
            Assert.True(Phone.Tap("[button] Satellite").Shows("[map Satellite at"));
            Phone.Tap("ic_mapDetailPage");
            // The switch is addressed by the number printed on the current screen, so it is read
            // first and not hard-coded.
            Assert.True(Phone.Do("switch " + Phone.Read().Find("[switch off]").Number).Shows("[map Satellite, traffic"));
            Assert.False(Phone.Tap("[button] Cancel").Shows("Map Settings"));
            Phone.Tap("ic_mapDetailPage");
            Assert.True(Phone.Tap("[button] Hybrid").Shows("[map Hybrid, traffic"));
            Phone.Tap("ic_mapDetailPage");
            Assert.True(Phone.Tap("[button] Map").Shows("[map Street, traffic"));
        }

        [Fact]
        public void TheFlyoutMenuShowsTheUserAndVehicleAndOpensEachEntry()
        {
            SignInToDashboard();
            var menu = Phone.Tap("[tap] menu");
            Assert.True(menu.Shows("Olivia Owner") && menu.Shows("[tap] 2019 Ford F-150") && menu.Shows(R.BatteryEmpty));
            // A second tap on the menu closes the flyout again.
            Assert.False(Phone.Tap("[tap] menu").Shows("Olivia Owner"));

            foreach (var (entry, page) in new[]
            {
                ("Profile", "ProfilePage"), ("Account", "AccountPage"), ("Add a Vehicle", "AddavehiclePage"),
                ("Activate a Device", "ActivateNewDevicePage"), ("More", "MorePage"), ("Guide", "GuidePageWelcome"),
            })
            {
                // Some entries sit under Settings, so when an entry is not listed, Settings is
                // opened first to reveal it.
                if (!Phone.Tap("[tap] menu").Shows("[tap] " + entry))
                {
                    Phone.Tap("[tap] Settings");
                }
                Assert.Equal(page, PageOf(Phone.Tap("[tap] " + entry)));
                // Back from each page must land on the dashboard with the flyout closed.
                Assert.False(Phone.Do("back").Shows("Olivia Owner"));
            }

            Phone.Tap("[tap] menu");
            Assert.Equal(new Uri("https://tracker-portal.example"), Browsed(() => Phone.Tap("[tap] Website")));
            Assert.Equal("LoginPage", PageOf(Phone.Tap("[tap] Log Out")));
            // A fresh launch after logging out still starts at the login page, so the sign-out
            // outlives a restart.
            Assert.Equal("LoginPage", PageOf(Launch()));
        }

        [Fact]
        public void ADealershipSeesNoDeviceActivationAndNoBadgeWithoutUnread()
        {
            var screen = Dashboard(Dana, DanaPassword, "2022 Jeep Wrangler");
            Assert.False(HasBadge(screen));
            var menu = Phone.Tap("[tap] menu");
            // Sixty percent falls in the half band of the server's battery levels (38 to 62), so
            // the menu shows the half-battery text with the percentage.
            Assert.True(menu.Shows(R.BatteryHalf) && menu.Shows("60%"));
            menu = Phone.Tap("[tap] Settings");
            Assert.True(menu.Shows("[tap] Account") && menu.Shows("[tap] Add a Vehicle"));
            // For a dealership the Settings group lists Account and Add a Vehicle but never device
            // activation.
            Assert.False(menu.Shows("Activate a Device"));
        }

        [Fact]
        public void LocateMovesThePinToANewFixOncePerMinute()
        {
            var before = Pin(SignInToDashboard());
            // A second locate in the clock minute of the last one does not ask again: start early in a minute.
            while (DateTime.Now.Second >= 50)
            {
                Thread.Sleep(500);
            }
            var after = Pin(Phone.Tap("[tap] Locate"));
            Assert.NotEqual(before, after);
            Assert.StartsWith($"pin {R.PinTimeStampKey}", after);
            Assert.Equal(after, Pin(Phone.Tap("[tap] Locate")));
        }

        [Fact]
        public void LocateWithABatteryShowsTheFixTheDeviceReported()
        {
            Dashboard(Tom, TomPassword, "2021 Honda Civic");
            Server.DeviceReports(21, 33.5, -111.9);
            Assert.EndsWith("| 33.5000°N, 111.9000°W, Northern Hemisphere at 33.5,-111.9 (selected)", Pin(Phone.Tap("[tap] Locate")));
        }

        [Fact]
        public void ARepeatedLocateSpinsForItsOwnFiveSeconds()
        {
            Dashboard(Tom, TomPassword, "2021 Honda Civic");
            var first = Stopwatch.StartNew();
            Phone.Tap("[tap] Locate");
            // The second tap lands three seconds after the first, inside the first tap's
            // five-second spinner.
            Thread.Sleep(Math.Max(0, 3000 - (int)first.ElapsedMilliseconds));
            Assert.True(Phone.Tap("[tap] Locate").Shows("(busy)"));
            // Six seconds after the first tap, its timer no longer ends the second one's spinner.
            Thread.Sleep(Math.Max(0, 6000 - (int)first.ElapsedMilliseconds));
            Assert.True(Phone.Read().Shows("(busy)"));
            // Polls for at most 50 × 100 ms after the six-second mark, which covers the second
            // tap's spinner ending near eight seconds.
            for (var i = 0; i < 50 && Phone.Read().Shows("(busy)"); i++)
            {
                Thread.Sleep(100);
            }
            Assert.False(Phone.Read().Shows("(busy)"));
        }

        [Fact]
        public void WithoutNetworkTheMapStillPinsTheFixWithNoAddress()
        {
            Dashboard(Tom, TomPassword, "2021 Honda Civic");
            Phone.Tap("[tap] menu");
            Phone.Tap("[tap] 2021 Honda Civic");
            // Back from the vehicle list offline, the dashboard opens anew: its fix has no address.
            Phone.Do("network off");
            Assert.EndsWith("|  at 33.42551,-111.94001 (selected)", Pin(Phone.Tap("[tap] ic_cancel.png")));

            // The network drops while a locate is under way, after the app has checked it.
            Phone.Do("network on");
            Server.DeviceReports(21, 33.5, -111.9);
            var locate = (View)Phone.Read().Find("[tap] Locate").Element;
            // The tap and the network drop run in one call on the phone's loop, so nothing else on
            // that loop runs between them.
            Phone.Loop.Invoke(() =>
            {
                locate.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(locate);
                Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.None;
            });
            // Settle lets the pending locate finish. The pin must still move to the reported fix
            // even though its address lookup failed.
            Assert.EndsWith("|  at 33.5,-111.9 (selected)", Pin(Phone.Settle()));
        }

        [Fact]
        public void ArmAndDisarmFollowTheServer()
        {
            SignInToDashboard();
            AssertAlert(Phone.Tap("[tap] " + R.ArmText), R.AfterDeviceArmMessage);
            var screen = Answer();
            Assert.True(screen.Shows("[tap] " + R.DisArmImage) && screen.Shows("[tap] " + R.DisArmText));
            // A restart starts with nothing in memory: the dashboard shows the armed state of the configuration.
            ConstantsFiels.IsArmed = false;
            Assert.True(Launch().Shows("[tap] " + R.DisArmText));
            AssertAlert(Phone.Tap("[tap] " + R.DisArmText), R.AfterDeviceDisArmMessage);
            screen = Answer();
            Assert.True(screen.Shows("[tap] " + R.ArmImage) && screen.Shows("[tap] " + R.ArmText));
        }

        [Fact]
        public void PhotoStrobeAndSosAreSentAndConfirmed()
        {
            SignInToDashboard();
            AssertAlert(Phone.Tap("[tap] Capture Photo"), R.AfterCapturePhoteMessage);
            Answer();
            AssertAlert(Phone.Tap("[tap] Light Strobe"), R.AfterLightStrobeMessage);
            Answer();
            AssertAlert(Phone.Tap("[tap] SOS"), R.AfterSosSendtMessage);
            Answer();
            // The SOS must also reach the account's contact by mail, with the user's name in the
            // text.
            Assert.Contains(Server.Outbox, m => m.To == "marco.owner@example.com" && m.Text.Contains("Olivia Owner has triggered an SOS"));
        }

        [Fact]
        public void PhotoAndStrobeNeedACameraAndSosNeedsTheRight()
        {
            Dashboard(Tom, TomPassword, "2021 Honda Civic");
            // This vehicle's device has no camera, so photo and strobe are refused with the camera
            // message before anything is sent.
            AssertAlert(Phone.Tap("[tap] Capture Photo"), R.DeviceHasCameraKey);
            Answer();
            AssertAlert(Phone.Tap("[tap] Light Strobe"), R.DeviceHasCameraKey);
            Answer();
            AssertAlert(Phone.Tap("[tap] SOS"), R.UserHasNoSos);
            Answer();
            // An empty outbox shows that the refused SOS sent no mail.
            Assert.Empty(Server.Outbox);
        }

        [Fact]
        public void ServicesAndVehicleInfoOpenTheCurrentVehicles()
        {
            Dashboard(Tom, TomPassword, "2018 Toyota RAV4");
            // Services opens the dealership service website of the vehicle picked at sign-in, and
            // Vehicle Info opens that same vehicle's edit page with its name.
            Assert.Equal(new Uri("https://valleytoyota.example/service"), Browsed(() => Phone.Tap("[tap] Services")));
            var screen = Phone.Tap("[tap] Vehicle Info");
            Assert.Equal("VehicleUpdatePage", PageOf(screen));
            Assert.True(screen.Shows("Name: Jenna's SUV"));
        }
    }
}
