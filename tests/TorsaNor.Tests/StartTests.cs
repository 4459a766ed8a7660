using Xunit;
using R = TorsaNor.InnovativeResource.InnovativeResource;

namespace TorsaNor.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void StartRoutesByTheStoredSignIn()
        {
            Assert.Equal("LoginPage", PageOf(Launch()));

            // One vehicle: the dashboard, under the guide until it is done or skipped.
            Assert.Equal("GuidePageWelcome", PageOf(SignIn(Olivia, OliviaPassword)));
            Assert.Equal("MasterContainerPage", PageOf(Phone.Tap("cancel_white.png")));
            // The password that signs the next start's calls is not kept in the plain preferences.
            Assert.DoesNotContain(OliviaPassword, StoredPreferences());
            Assert.Equal("MasterContainerPage", PageOf(Launch()));

            Phone.Tap("[tap] menu");
            Phone.Tap("[tap] More");
            Assert.Equal("LoginPage", PageOf(Phone.Tap("[tap] Sign Out")));
            Assert.Equal("LoginPage", PageOf(Launch()));
            Assert.Equal("MasterContainerPage", PageOf(SignIn(Olivia, OliviaPassword)));
        }

        [Fact]
        public void SignInRefusesIncompleteInput()
        {
            Launch();
            Assert.True(Phone.Tap("[button] Sign in").Shows(R.LoginEmail));
            Phone.Type("[entry] Email", "olivia.owner");
            Assert.True(Phone.Tap("[button] Sign in").Shows(R.LoginPassword));
            Phone.Type("[entry] Password", OliviaPassword);
            Assert.True(Phone.Tap("[button] Sign in").Shows(R.LoginValidEmail));
            // A top-level domain of more than four letters is valid: the server is asked, and knows no such account.
            Phone.Type("[entry] Email", "olivia.owner@example.travel");
            AssertAlert(Phone.Tap("[button] Sign in"), R.LoginErrorMessage);
            Answer();
        }

        [Fact]
        public void SignInWithAWrongPasswordIsRefused()
        {
            AssertAlert(SignIn(Olivia, "Wrong#2024x"), R.LoginErrorMessage);
            Assert.Equal("LoginPage", PageOf(Answer()));
        }

        [Fact]
        public void SignInWithTwoVehiclesOpensTheVehicleChoice()
        {
            Assert.Equal("ToggleVehicle", PageOf(SignIn(Tom, TomPassword)));
        }

        [Fact]
        public void TheEyeIconShowsAndHidesThePassword()
        {
            Launch();
            Phone.Type("[entry] Password", OliviaPassword);
            Assert.True(Phone.Tap("eye_closed.png").Shows(": " + OliviaPassword));
            Assert.False(Phone.Tap("eye_open.png").Shows(": " + OliviaPassword));
        }
    }
}
