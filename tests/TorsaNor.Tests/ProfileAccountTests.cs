/*
 * Exercises the profile page, password change, e-mail and phone verification, account settings and
 * emergency contacts, then reads the saved values back on a fresh visit. OpenProfile and
 * OpenAccount go through the side menu, and OpenAccount opens Settings only when its entries are
 * folded. Alerts turns the profile's switches into a 0/1 string in screen order so it can be
 * compared with the seeded pattern. LastCodeSentTo takes a code from the server's outbox, which
 * links the verification test to what the server mailed.
 */
using System.Linq;
using System.Text.RegularExpressions;
using TorsaNor.Host;
using Xunit;
using R = TorsaNor.InnovativeResource.InnovativeResource;

namespace TorsaNor.Tests
{
    /// <summary>Profile, password, e-mail and phone verification, account settings and emergency contacts.</summary>
    public class ProfileAccountTests : PhoneTest
    {
        // Olivia's 24 alert switches in the seed, row by row (e-mail, push, SMS).
        const string OliviaAlerts = "010010000000100000011100";

        /// <summary>
        /// The side menu must be opened first, since Profile is tapped inside it.
        /// </summary>
        Screen OpenProfile()
        {
            Phone.Tap("[tap] menu");
            return Phone.Tap("[tap] Profile");
        }

        Screen OpenAccount()
        {
            // Settings folds its entries in and out; it stays open from an earlier visit.
            if (!Phone.Tap("[tap] menu").Shows("[tap] Account"))
            {
                // Unfolds Settings only when Account is not already visible.
                Phone.Tap("[tap] Settings");
            }
            return Phone.Tap("[tap] Account");
        }

        /// <summary>
        /// Every switch in screen order, on or off.
        /// </summary>
        static ScreenItem[] Switches(Screen screen) => screen.Items.Where(i => i.Text.StartsWith("[switch")).ToArray();

        /// <summary>
        /// One character per switch, 1 when on: on, off, on gives "101".
        /// </summary>
        static string Alerts(Screen screen) => string.Concat(Switches(screen).Select(s => s.Text == "[switch on]" ? '1' : '0'));

        /// <summary>
        /// Six digits at the end of the newest message to that address.
        /// </summary>
        string LastCodeSentTo(string to) => Regex.Match(Server.Outbox.Last(m => m.To == to).Text, @"\d{6}$").Value;

        [Fact]
        public void ProfileChangesAreSavedAndShownAgain()
        {
            SignInToDashboard();
            var profile = OpenProfile();
            Assert.True(profile.Shows("[entry] Name: Olivia Owner"));
            Assert.True(profile.Shows("[entry] E-mail: " + Olivia));
            Assert.True(profile.Shows("[entry] Phone: 6025550101"));
            // The switches start in the seeded pattern.
            Assert.Equal(OliviaAlerts, Alerts(profile));

            Phone.Type("[entry] Name", "Olivia O. Owner");
            Phone.Type("[entry] E-mail", "olivia.owner@example.travel");
            // Each switch is flipped once by its element number, so the whole pattern inverts.
            foreach (var toggle in Switches(Phone.Read()))
            {
                Phone.Do("switch " + toggle.Number);
            }
            AssertAlert(Phone.Tap("[button] Save"), R.AfterUserUpdateMessage);
            // The update alert is answered before the profile is reopened.
            Answer();

            profile = OpenProfile();
            Assert.True(profile.Shows("[entry] Name: Olivia O. Owner"));
            Assert.True(profile.Shows("[entry] E-mail: olivia.owner@example.travel"));
            // Every digit inverted: "010…" is expected back as "101…".
            Assert.Equal(string.Concat(OliviaAlerts.Select(c => c == '1' ? '0' : '1')), Alerts(profile));

            Launch();
            // After a relaunch the menu's first item carries the new name, so it was read back
            // rather than kept on screen.
            Assert.Equal("Olivia O. Owner", Phone.Tap("[tap] menu").Items[0].Text);
        }

        [Fact]
        public void ProfileRefusesIncompleteInput()
        {
            SignInToDashboard();
            OpenProfile();
            Phone.Type("[entry] Name", "");
            // Each check names one field and stops there: name, e-mail, e-mail form, then phone.
            Assert.True(Phone.Tap("[button] Save").Shows(R.EnterName));
            Phone.Type("[entry] Name", "Olivia Owner");
            Phone.Type("[entry] E-mail", "");
            Assert.True(Phone.Tap("[button] Save").Shows(R.EnterEmailRegistration));
            Phone.Type("[entry] E-mail", "olivia.owner@example");
            Assert.True(Phone.Tap("[button] Save").Shows(R.InvalidEmailId));
            Phone.Type("[entry] E-mail", Olivia);
            // Six digits are too few for the phone.
            Phone.Type("[entry] Phone:", "602555");
            Assert.True(Phone.Tap("[button] Save").Shows(R.EnterPhone));
            Phone.Type("[entry] Phone:", "6025550101");
            Phone.Type("[entry] Emergency contact phone", "602555");
            var screen = Phone.Tap("[button] Save");
            // A short emergency phone is refused inline, with no alert.
            Assert.True(screen.Shows(R.ProfileInvalidPhone));
            Assert.Null(screen.Alert);

            // Offline: the connection alert, after which the page is no longer busy.
            Phone.Type("[entry] Emergency contact phone", "");
            Phone.Do("network off");
            // Once the connection alert is answered, the page is no longer marked busy.
            Assert.False(AnswerOfflineAlert(Phone.Tap("[button] Save")).Shows("(busy)"));
        }

        [Fact]
        public void VerificationCodesSentByTheServerVerifyEmailAndPhone()
        {
            SignIn(Nina, NinaPassword);
            // This account starts on a screen closed with cancel before the menu.
            Phone.Tap("ic_cancel.png");
            OpenProfile();
            AssertAlert(Phone.Tap("[button] Send e-mail verification code"), R.AfterEmailVerificationMessage);
            Answer();
            AssertAlert(Phone.Tap("[button] Send phone verification code"), R.AfterPhoneVerificationMessage);
            Answer();
            // The codes are taken from what the server sent to the address and the phone.
            Phone.Type("[entry] E-mail verification code", LastCodeSentTo(Nina));
            Phone.Type("[entry] Phone verification code", LastCodeSentTo("6235550103"));
            AssertAlert(Phone.Tap("[button] Save"), R.AfterUserUpdateMessage);
            Answer();

            var profile = OpenProfile();
            // Both codes verified, so both send buttons are gone.
            Assert.False(profile.Shows("Send e-mail verification code"));
            Assert.False(profile.Shows("Send phone verification code"));
        }

        [Fact]
        public void AWrongVerificationCodeIsRefusedAndTheButtonStays()
        {
            SignInToDashboard();
            OpenProfile();
            Phone.Tap("[button] Send phone verification code");
            Answer();
            // "1" matches no sent code.
            Phone.Type("[entry] Phone verification code", "1");
            var screen = Phone.Tap("[button] Save");
            Assert.NotNull(screen.Alert);
            // An alert appears, but it is not the success message.
            Assert.NotEqual(R.AfterUserUpdateMessage, screen.Alert.Message);
            Answer();
            Phone.Tap("ic_cancel.png");
            // The phone stays unverified, so its button remains.
            Assert.True(OpenProfile().Shows("Send phone verification code"));
        }

        [Fact]
        public void AChangedPasswordIsUsedForLaterCalls()
        {
            SignInToDashboard();
            OpenProfile();
            Phone.Tap("[button] Change Password");
            Phone.Type("[entry] New Password", "Better#2025x");
            Phone.Type("[entry] Confirm Password", "Better#2025x");
            AssertAlert(Phone.Tap("[button] Save Password"), R.AfterUpdatePasswordMessage);
            Answer();
            // The new password does not appear in the stored preferences.
            Assert.DoesNotContain("Better#2025x", StoredPreferences());

            // The stored sign-in now carries the new password, which the server accepts.
            Assert.Equal("MasterContainerPage", PageOf(Launch()));
        }

        [Fact]
        public void PasswordChangeChecksTheSameRulesAsTheResetPage()
        {
            SignInToDashboard();
            OpenProfile();
            Phone.Tap("[button] Change Password");
            // Checks run in order: empty, pattern, then empty confirmation, then mismatch.
            Assert.True(Phone.Tap("[button] Save Password").Shows(R.EnterPassword));
            Phone.Type("[entry] New Password", "better2025");
            Assert.True(Phone.Tap("[button] Save Password").Shows(R.PasswordPattern));
            Phone.Type("[entry] New Password", "Better#2025x");
            Assert.True(Phone.Tap("[button] Save Password").Shows(R.EnterConfirmPassword));
            Phone.Type("[entry] Confirm Password", "Better#2025y");
            var screen = Phone.Tap("[button] Save Password");
            Assert.True(screen.Shows(R.PasswordMismatchError));
            // A mismatch shows inline, with no alert.
            Assert.Null(screen.Alert);
        }

        [Fact]
        public void AccountSettingsAreSavedAndReadBack()
        {
            SignInToDashboard();
            var account = OpenAccount();
            // The two times are the seeded start and end, shown as HH:mm.
            Assert.Equal(new[] { "[time] 07:00", "[time] 22:00" }, account.Items.Where(i => i.Text.StartsWith("[time]")).Select(i => i.Text));
            Assert.True(account.Shows("[entry] -: 75"));

            // Times typed without a leading zero are shown back with one, such as 06:30.
            Phone.Type("[time] 07:00", "6:30");
            Phone.Type("[time] 22:00", "21:15");
            // The unlabelled entry is found by its "-" prefix; it holds 75 in the seed.
            Phone.Type("[entry] -", "60");
            AssertAlert(Phone.Tap("[button] Update"), R.AfeterAccountUpdateMessage);
            Answer();

            account = OpenAccount();
            Assert.Equal(new[] { "[time] 06:30", "[time] 21:15" }, account.Items.Where(i => i.Text.StartsWith("[time]")).Select(i => i.Text));
            Assert.True(account.Shows("[entry] -: 60"));
        }

        [Fact]
        public void AnAccountUpdateTheServerRefusesKeepsTheStoredValues()
        {
            SignInToDashboard();
            OpenAccount();
            // 500 is a value the server refuses, so an alert other than the success message shows.
            Phone.Type("[entry] -", "500");
            var screen = Phone.Tap("[button] Update");
            Assert.NotNull(screen.Alert);
            Assert.NotEqual(R.AfeterAccountUpdateMessage, screen.Alert.Message);
            Answer();
            Phone.Tap("ic_cancel.png");
            // After cancel and a fresh visit, the stored 75 is unchanged.
            Assert.True(OpenAccount().Shows("[entry] -: 75"));
        }

        [Fact]
        public void EmergencyContactsCanBeAddedEditedAndDeleted()
        {
            SignInToDashboard();
            // Two contacts are seeded.
            Assert.True(OpenAccount().Shows("Marco Owner · Phone · 6025550111"));
            Assert.True(Phone.Read().Shows("Rosa Neighbor"));

            Assert.True(Phone.Tap("[tap] Add a contact.").Shows("Add Contact"));
            Phone.Type("[entry] Name", "Ana Sister");
            Phone.Type("[entry] Email", "ana.sister@example.travel");
            Phone.Type("[entry] Phone", "6025550133");
            AssertAlert(Phone.Tap("[button] Save"), R.AfterContactSavedMessage);
            // Answering the save alert returns to the account list with the new contact's row.
            Assert.True(Answer().Shows("[row] Name · Ana Sister · Phone · 6025550133 · Email · ana.sister@example.travel"));

            // Tapping a contact's name opens the form in update mode.
            Assert.True(Phone.Tap("[tap] Name · Marco Owner").Shows("Update Contact"));
            Phone.Type("[entry] Phone", "6025550199");
            AssertAlert(Phone.Tap("[button] Update"), R.AfterContactSavedMessage);
            Assert.True(Answer().Shows("Marco Owner · Phone · 6025550199"));

            // The delete target is the element numbered right after the contact's row.
            var rosa = Phone.Read().Find("[row] Name · Rosa Neighbor");
            AssertAlert(Phone.Do("tap " + (rosa.Number + 1)), R.AfterContactDeleteMessageKey);
            var account = Answer();
            Assert.Equal("AccountPage", PageOf(account));
            Assert.False(account.Shows("Rosa Neighbor"));
            // Two rows remain after one is added and one deleted.
            Assert.Equal(2, account.Items.Count(i => i.Text.StartsWith("[row]")));
        }

        [Fact]
        public void TheContactFormChecksNameEmailAndPhone()
        {
            SignInToDashboard();
            OpenAccount();
            Phone.Tap("[tap] Add a contact.");
            // Checks run in order: name, e-mail, e-mail form, then phone.
            Assert.True(Phone.Tap("[button] Save").Shows(R.EnterName));
            Phone.Type("[entry] Name", "Ana Sister");
            Assert.True(Phone.Tap("[button] Save").Shows(R.EnterEmailRegistration));
            Phone.Type("[entry] Email", "ana.sister@example");
            Assert.True(Phone.Tap("[button] Save").Shows(R.InvalidEmailId));
            Phone.Type("[entry] Email", "ana.sister@example.travel");
            // A dashed phone number is refused as a phone with no alert.
            Phone.Type("[entry] Phone", "602-555-0133");
            var screen = Phone.Tap("[button] Save");
            Assert.True(screen.Shows(R.EnterPhone));
            Assert.Null(screen.Alert);
            // Cancelling the form adds no contact.
            Assert.False(Phone.Tap("ic_cancel.png").Shows("Ana Sister"));
        }
    }
}
