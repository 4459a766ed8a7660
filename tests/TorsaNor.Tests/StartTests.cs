using Xunit;
using R = TorsaNor.InnovativeResource.InnovativeResource;

namespace TorsaNor.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void StartRoutesByTheStoredSignIn()
        {
            Assert.Equal("LoginPage", Launch().Page.GetType().Name);

            // One vehicle: the dashboard, under the guide until it is done or skipped.
            Assert.Equal("GuidePageWelcome", SignIn(Olivia, OliviaPassword).Page.GetType().Name);
            Assert.Equal("MasterContainerPage", Phone.Tap("cancel_white.png").Page.GetType().Name);
            Assert.Equal("MasterContainerPage", Launch().Page.GetType().Name);

            Phone.Tap("[tap] menu");
            Phone.Tap("[tap] More");
            Assert.Equal("LoginPage", Phone.Tap("[tap] Sign Out").Page.GetType().Name);
            Assert.Equal("LoginPage", Launch().Page.GetType().Name);
            Assert.Equal("MasterContainerPage", SignIn(Olivia, OliviaPassword).Page.GetType().Name);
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
        }

        [Fact]
        public void SignInWithAWrongPasswordIsRefused()
        {
            AssertAlert(SignIn(Olivia, "Wrong#2024x"), R.LoginErrorMessage);
            Assert.Equal("LoginPage", Answer().Page.GetType().Name);
        }

        [Fact]
        public void SignInWithTwoVehiclesOpensTheVehicleChoice()
        {
            Assert.Equal("ToggleVehicle", SignIn(Tom, TomPassword).Page.GetType().Name);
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
