/*
 * Walks registration, the forgot-password request and the forced reset on the next sign-in,
 * checking page names, alerts and what the server's outbox received. TemporaryPasswordFor requests
 * a temporary password and reads it from the last mail sent to the address. FillRegistration types
 * a full valid form with a chosen activation code. The reset tests then sign in with the temporary
 * password and set NewPassword, which matches the password pattern.
 */
using System.Linq;
using Xunit;
using R = TorsaNor.InnovativeResource.InnovativeResource;

namespace TorsaNor.Tests
{
    /// <summary>Registering, asking for a temporary password, and choosing a new one on the next sign-in.</summary>
    public class RegistrationAndPasswordTests : PhoneTest
    {
        /// <summary>
        /// Meets the password pattern; "fresh2024" is the form the tests use to be refused.
        /// </summary>
        const string NewPassword = "Fresh#2024xy";

        /// <summary>Asks for a temporary password on the forgot-password page and reads it from the mail.</summary>
        string TemporaryPasswordFor(string email)
        {
            // Starts from a fresh launch, so the sign-in page with its "Click here" link is
            // showing.
            Launch();
            Phone.Tap("[tap] Click here");
            Phone.Type("[entry] Email", email);
            AssertAlert(Phone.Tap("[button] Continue"), R.ForgotPasswordOnMail);
            Answer();
            // The temporary password is the last space-separated word of the newest mail to that
            // address.
            return Server.Outbox.Last(m => m.To == email).Text.Split(' ').Last();
        }

        /// <summary>
        /// Every field except the activation code is fixed, so the tests vary only the code.
        /// </summary>
        void FillRegistration(string code)
        {
            Phone.Type("[entry] Name", "Rita Reg");
            Phone.Type("[entry] Email", "rita.reg@example.travel");
            Phone.Type("[entry] Phone", "5551234567");
            Phone.Type("[entry] Password", NewPassword);
            Phone.Type("[entry] Enter Activation Code", code);
        }

        [Fact]
        public void RegisteringCreatesAnAccountThatCanSignIn()
        {
            Launch();
            Phone.Tap("[tap] Register");
            // An activation code the server accepts.
            FillRegistration("NEW10051");
            AssertAlert(Phone.Tap("[button] Register"), R.AfterRegistrationMessage);
            // Success leads back to the sign-in page.
            Assert.Equal("LoginPage", PageOf(Answer()));

            Phone.Type("[entry] Email", "rita.reg@example.travel");
            Phone.Type("[entry] Password", NewPassword);
            // A new account starts at first-time setup.
            Assert.Equal("FirstTimeSetupPage", PageOf(Phone.Tap("[button] Sign in")));
        }

        [Fact]
        public void RegistrationNamesEachMissingOrMalformedFieldAndShowsARefusal()
        {
            Launch();
            Phone.Tap("[tap] Register");
            // Each tap names the first missing or bad field, in form order.
            Assert.True(Phone.Tap("[button] Register").Shows(R.EnterName));
            Phone.Type("[entry] Name", "Rita Reg");
            Assert.True(Phone.Tap("[button] Register").Shows(R.EnterEmailRegistration));
            Phone.Type("[entry] Email", "rita.reg@");
            Assert.True(Phone.Tap("[button] Register").Shows(R.InvalidEmailId));
            Phone.Type("[entry] Email", "rita.reg@example.travel");
            Phone.Type("[entry] Phone", "55512");
            Assert.True(Phone.Tap("[button] Register").Shows(R.EnterPhone));
            Phone.Type("[entry] Phone", "5551234567");
            Assert.True(Phone.Tap("[button] Register").Shows(R.EnterPassword));
            Phone.Type("[entry] Password", "fresh2024");
            Assert.True(Phone.Tap("[button] Register").Shows(R.PasswordPattern));
            Phone.Type("[entry] Password", NewPassword);
            Assert.True(Phone.Tap("[button] Register").Shows(R.EnterActivationCodeRegistration));

            // A code no device has: the server's reason is shown and the form stays open as typed.
            Phone.Type("[entry] Enter Activation Code", "NOSUCH01");
            // The server refuses the code with its own message.
            var refused = Phone.Tap("[button] Register");
            Assert.NotNull(refused.Alert);
            Assert.NotEqual(R.AfterRegistrationMessage, refused.Alert.Message);
            var after = Answer();
            Assert.Equal("UserRegistrationPage", PageOf(after));
            // The registration page stays with the typed address.
            Assert.True(after.Shows("rita.reg@example.travel"));
        }

        [Fact]
        public void ForgotPasswordSendsATemporaryPasswordThatLeadsToTheReset()
        {
            var temporary = TemporaryPasswordFor(Olivia);
            var login = Phone.Read();
            Assert.Equal("LoginPage", PageOf(login));
            // The sign-in page is the application's main page itself.
            Assert.Same(Phone.App.MainPage, login.Page);

            // The temporary password leads to the reset page.
            Assert.Equal("ResetPasswordPage", PageOf(SignIn(Olivia, temporary)));
        }

        [Fact]
        public void ForgotPasswordChecksTheAddressAndCancelReturnsToSignIn()
        {
            // Offline, after a session's calls succeeded: only the connection alert, and the page stays.
            SignInToDashboard();
            Phone.Tap("[tap] menu");
            Phone.Tap("[tap] More");
            Phone.Tap("[tap] Sign Out");
            Phone.Tap("[tap] Click here");
            Phone.Type("[entry] Email", Olivia);
            Phone.Do("network off");
            // Offline, only the connection alert shows and the forgot-password page stays.
            Assert.Equal("ForgetPasswordPage", PageOf(AnswerOfflineAlert(Phone.Tap("[button] Continue"))));
            // The network is turned back on before the checks that follow.
            Phone.Do("network on");

            Launch();
            Phone.Tap("[tap] Click here");
            Assert.True(Phone.Tap("[button] Continue").Shows(R.EnterEmailRegistration));
            Phone.Type("[entry] Email", "olivia.owner");
            Assert.True(Phone.Tap("[button] Continue").Shows(R.InvalidEmailId));
            // A top-level domain of more than four letters is valid: the server is asked.
            Phone.Type("[entry] Email", "nobody@example.travel");
            // The server knows no account for this address and answers with its error.
            AssertAlert(Phone.Tap("[button] Continue"), R.APIErrorMessage);
            Answer();
            Phone.Type("[entry] Email", "nobody@example.com");
            AssertAlert(Phone.Tap("[button] Continue"), R.APIErrorMessage);
            // The same happens for another unknown address, and the page stays.
            Assert.Equal("ForgetPasswordPage", PageOf(Answer()));

            Assert.Equal("LoginPage", PageOf(Phone.Tap("[tap] Cancel")));
            Phone.Type("[entry] Email", Tom);
            Phone.Type("[entry] Password", TomPassword);
            // Cancel returns to sign-in; this user then lands on the vehicle chooser.
            Assert.Equal("ToggleVehicle", PageOf(Phone.Tap("[button] Sign in")));
        }

        [Fact]
        public void ResettingThePasswordSignsInWithTheNewOneOnly()
        {
            var temporary = TemporaryPasswordFor(Olivia);
            SignIn(Olivia, temporary);
            Phone.Type("[entry] New Password", NewPassword);
            Phone.Type("[entry] Confirm Password", NewPassword);
            AssertAlert(Phone.Tap("[tap] Continue"), R.AfterUpdatePasswordMessage);
            // A successful reset leads into the guide.
            Assert.Equal("GuidePageWelcome", PageOf(Answer()));
            Phone.Tap("cancel_white.png");
            // The new password does not appear in the stored preferences.
            Assert.DoesNotContain(NewPassword, StoredPreferences());

            // The next start signs in with the stored new password.
            Assert.Equal("MasterContainerPage", PageOf(Launch()));
            Phone.Tap("[tap] menu");
            Phone.Tap("[tap] More");
            Phone.Tap("[tap] Sign Out");
            // After sign-out, both the temporary and the old password are refused.
            AssertAlert(SignIn(Olivia, temporary), R.LoginErrorMessage);
            Answer();
            AssertAlert(SignIn(Olivia, OliviaPassword), R.LoginErrorMessage);
        }

        [Fact]
        public void ResetPageChecksThePasswordPairAndExplainsThePattern()
        {
            SignIn(Olivia, TemporaryPasswordFor(Olivia));
            // Until a new password is chosen, every start comes back here.
            Assert.Equal("ResetPasswordPage", PageOf(Launch()));

            Assert.True(Phone.Tap("[tap] Continue").Shows(R.EnterPassword));
            Phone.Type("[entry] New Password", "fresh2024");
            Assert.True(Phone.Tap("[tap] Continue").Shows(R.PasswordPattern));
            // Hint shows the password requirements; cancel closes them without leaving the page.
            Assert.True(Phone.Tap("[tap] Hint").Shows("Your password must follow these requirements"));
            Assert.Equal("ResetPasswordPage", PageOf(Phone.Tap("ic_cancel.png")));

            Phone.Type("[entry] New Password", NewPassword);
            Assert.True(Phone.Tap("[tap] Continue").Shows(R.EnterConfirmPassword));
            // A confirmation differing in one character is a mismatch.
            Phone.Type("[entry] Confirm Password", "Fresh#2024xz");
            var mismatch = Phone.Tap("[tap] Continue");
            Assert.True(mismatch.Shows(R.PasswordMismatchError));
            // The mismatch shows inline, with no alert.
            Assert.Null(mismatch.Alert);

            // Offline: only the connection alert; nothing is changed and the page stays.
            Phone.Type("[entry] Confirm Password", NewPassword);
            Phone.Do("network off");
            var offline = AnswerOfflineAlert(Phone.Tap("[tap] Continue"));
            Assert.Equal("ResetPasswordPage", PageOf(offline));
            // Once the alert is answered, the reset page remains and is no longer busy.
            Assert.False(offline.Shows("(busy)"));
        }
    }
}
