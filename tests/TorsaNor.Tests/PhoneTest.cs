using System;
using System.IO;
using System.Threading.Tasks;
using TorsaNor.Host;
using TorsaNor.Server;
using Xunit;
using R = TorsaNor.InnovativeResource.InnovativeResource;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorsaNor.Tests
{
    /// <summary>
    /// Each test gets the backend stand-in with fresh seed data and a phone with nothing stored,
    /// and drives the app through its screens as a user would.
    /// </summary>
    public abstract class PhoneTest : IAsyncLifetime
    {
        public const string Olivia = "olivia.owner@example.com";
        public const string OliviaPassword = "Owner#2024x";
        public const string Tom = "tom.two@example.com";
        public const string TomPassword = "TwoCars#2024x";
        public const string Nina = "nina.new@example.com";
        public const string NinaPassword = "Setup#2024x";

        static PhoneTest()
        {
            // The phone keeps its preferences under the local app-data folder; the tests keep theirs apart.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "torsanor-tests"));
        }

        protected Phone Phone { get; private set; }

        protected Backend Server { get; private set; }

        public async Task InitializeAsync()
        {
            var stored = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TorsaNor");
            if (Directory.Exists(stored))
            {
                Directory.Delete(stored, true);
            }
            Server = await Backend.StartAsync();
            Phone = Phone.Start();
            Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.Internet;
            Phone.Loop.Unhandled.Clear();
        }

        public async Task DisposeAsync()
        {
            Phone.Settle();
            await Server.StopAsync();
            // On a phone, an exception that no one caught ends the app.
            Assert.Empty(Phone.Loop.Unhandled);
        }

        protected Screen Launch() => Phone.Launch(() => new App());

        /// <summary>Starts the app and signs in; the screen the sign-in leads to is returned.</summary>
        protected Screen SignIn(string email, string password)
        {
            Launch();
            Phone.Type("[entry] Email", email);
            Phone.Type("[entry] Password", password);
            return Phone.Tap("[button] Sign in");
        }

        /// <summary>Signs in and skips the guide, landing on the dashboard.</summary>
        protected Screen SignInToDashboard(string email = Olivia, string password = OliviaPassword)
        {
            SignIn(email, password);
            return Phone.Tap("cancel_white.png");
        }

        protected static string PageOf(Screen screen) => screen.Page.GetType().Name;

        /// <summary>What the phone keeps in its plain preferences.</summary>
        protected static string StoredPreferences() =>
            File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TorsaNor", "preferences.json"));

        protected static void AssertAlert(Screen screen, string message)
        {
            Assert.NotNull(screen.Alert);
            Assert.Equal(message, screen.Alert.Message);
        }

        protected Screen Answer(string button = null) => Phone.Do(button ?? R.CancelButton);

        /// <summary>Asserts that the screen shows the no-internet alert and that no other alert follows it; the screen left is returned.</summary>
        protected Screen AnswerOfflineAlert(Screen screen)
        {
            AssertAlert(screen, R.InternetConnectionMessage);
            var after = Answer();
            Assert.Null(after.Alert);
            return after;
        }
    }
}
