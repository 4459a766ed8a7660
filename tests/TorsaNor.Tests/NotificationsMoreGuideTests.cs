/*
 * Drives the notification list, the More page, feedback and the guide tour, and checks page names,
 * screen text and row colours. Shade reads a notification row's background from its ViewCell,
 * because read and unread rows differ only in colour. OpenMore reaches More through the side menu,
 * and Steps lists the guide's pages in the order Next walks them. The help test hooks
 * Browser.Opened to capture the address and always unhooks it in finally.
 */
using System;
using TorsaNor.Host;
using Xamarin.Forms;
using Xunit;
using R = TorsaNor.InnovativeResource.InnovativeResource;

namespace TorsaNor.Tests
{
    /// <summary>The bell's notifications, the More page (about, help, feedback, sign out) and the guide tour.</summary>
    public class NotificationsMoreGuideTests : PhoneTest
    {
        /// <summary>
        /// A seeded notification that starts unread; Read starts read.
        /// </summary>
        private const string Unread = "Glass break detected on Olivia's truck.";
        private const string Read = "Olivia's truck left the Home area.";
        /// <summary>
        /// Icon prefix every notification row's text starts with, used to build row and tap
        /// targets.
        /// </summary>
        private const string Row = "ic_vehicheDetailPage.png · ";

        /// <summary>
        /// Page names in tour order; Next moves one forward and Previous one back.
        /// </summary>
        private static readonly string[] Steps =
        {
            "GuidePageWelcome", "GuidePageMenu", "GuidePageNotifications", "GuidePageTrips", "GuidePageGallery",
            "GuidePageProfile", "GuidePageSettings", "GuidePageMore", "GuidePageEnd",
        };

        /// <summary>The colour a notification's row is drawn in.</summary>
        private static Color Shade(Screen screen, string message) => ((ViewCell)screen.Find("[row] " + Row + message).Element).View.BackgroundColor;

        private Screen OpenMore()
        {
            Phone.Tap("[tap] menu");
            return Phone.Tap("[tap] More");
        }

        [Fact]
        public void NotificationsShowTheirMessageAndAreReadOnceClosed()
        {
            // The dashboard's tap target "3" shows the count of unread notifications.
            Assert.True(SignInToDashboard().Shows("[tap] 3"));
            var list = Phone.Tap("[tap] Bell");
            // Unread rows are tinted and read rows are white.
            Assert.Equal(Color.FromHex("#DBF3FA"), Shade(list, Unread));
            Assert.Equal(Color.White, Shade(list, Read));

            var message = Phone.Tap("[tap] " + Row + Unread);
            // The opened message replaces the list, so no rows show.
            Assert.False(message.Shows("[row]"));
            Assert.Equal(Unread, message.Find(Unread).Text);
            // Closing the message returns to the list with the row still there.
            Assert.True(Phone.Tap("[button] ic_cancel.png").Shows("[row] " + Row + Unread));

            var dashboard = Phone.Tap("[tap] ic_cancel.png");
            Assert.Equal("MasterContainerPage", PageOf(dashboard));
            // Once the list is closed, the unread count is gone and the row is white the next time
            // the bell opens.
            Assert.False(dashboard.Shows("[tap] 3"));
            Assert.Equal(Color.White, Shade(Phone.Tap("[tap] Bell"), Unread));
        }

        [Fact]
        public void WithoutNotificationsTheListSaysSo()
        {
            // This user has no notifications; the first-time setup picks a device and a value of
            // 60 before the dashboard.
            SignIn(Nina, NinaPassword);
            Phone.Pick("[picker]", "Device 356938035643833");
            Phone.Type("[entry] -", "60");
            Phone.Tap("[button] Continue");
            Answer();
            Phone.Tap("cancel_white.png");
            // An empty list brings an alert, and answering it leaves the notifications page open.
            AssertAlert(Phone.Tap("[tap] Bell"), R.AfterNoNotificationFoundKey);
            Assert.Equal("NotificationsPage", PageOf(Answer()));
        }

        [Fact]
        public void MoreOpensAboutHelpAndFeedback()
        {
            Uri opened = null;
            // The last address opened in the browser is captured; the handler is removed in
            // finally.
            Action<Uri> browser = uri => opened = uri;
            Xamarin.Essentials.Browser.Opened += browser;
            try
            {
                SignInToDashboard();
                OpenMore();
                // About opens its own page, and cancel returns to the dashboard.
                Assert.Equal("AboutPage", PageOf(Phone.Tap("[tap] info.png · About")));
                Assert.Equal("MasterContainerPage", PageOf(Phone.Tap("[tap] ic_cancel.png")));

                OpenMore();
                Phone.Tap("[tap] help.png · Help");
                // Help opens a browser instead of a page, so the captured address is checked.
                Assert.Equal("https://portal.tracker.example/help-mobile-app", opened?.ToString());

                Assert.Equal("FeedbackPage", PageOf(Phone.Tap("[tap] feedback.png · Feedback")));
                Phone.Type("[editor]", "The map is great.");
                // A typed message is saved with a thank-you alert, and answering it returns to the
                // dashboard.
                AssertAlert(Phone.Tap("[button] Save"), R.AfterFeedbackMessage);
                Assert.Equal("MasterContainerPage", PageOf(Answer()));
            }
            finally
            {
                Xamarin.Essentials.Browser.Opened -= browser;
            }
        }

        [Fact]
        public void FeedbackAsksForAMessageUntilOneIsTyped()
        {
            SignInToDashboard();
            OpenMore();
            // The "write a message" prompt is hidden until Save is tapped with an empty editor;
            // then it shows inline with no alert.
            Assert.False(Phone.Tap("[tap] feedback.png · Feedback").Shows(R.FeedbackMessage));
            var refused = Phone.Tap("[button] Save");
            Assert.Null(refused.Alert);
            Assert.True(refused.Shows(R.FeedbackMessage));
            // Typing a message hides the prompt again.
            Assert.False(Phone.Type("[editor]", "Thanks").Shows(R.FeedbackMessage));

            // Offline, nothing is sent: no thanks follow the alert, and the message stays for another try.
            Phone.Do("network off");
            // The offline alert is answered and the editor still holds the typed text.
            Assert.True(AnswerOfflineAlert(Phone.Tap("[button] Save")).Shows("[editor] Write here: Thanks"));
        }

        [Fact]
        public void GuideWalksItsNineStepsBothWaysAndDoneEndsIt()
        {
            // A first sign-in lands on the guide's welcome page.
            Assert.Equal(Steps[0], PageOf(SignIn(Olivia, OliviaPassword)));
            Assert.Equal(Steps[1], PageOf(Phone.Tap("Get_started")));
            // From the second step on, each step goes forward, back and forward again, so both
            // directions are checked for every pair.
            for (var i = 2; i < Steps.Length; i++)
            {
                Assert.Equal(Steps[i], PageOf(Phone.Tap("[tap] Next")));
                Assert.Equal(Steps[i - 1], PageOf(Phone.Tap("[tap] previous.png · Previous")));
                Assert.Equal(Steps[i], PageOf(Phone.Tap("[tap] Next")));
            }
            var dashboard = Phone.Tap("[tap] Finish");
            Assert.Equal("MasterContainerPage", PageOf(dashboard));
            // Finish leaves the dashboard with the side menu closed; the next launch skips the
            // tour.
            Assert.False(dashboard.Shows("[tap] Log Out"));
            Assert.Equal("MasterContainerPage", PageOf(Launch()));

            // Again from the menu; from the Profile step on, the menu is open behind the tour.
            Phone.Tap("[tap] menu");
            Assert.Equal(Steps[0], PageOf(Phone.Tap("[tap] Guide")));
            Phone.Tap("Get_started");
            // Four Next taps from the menu step reach the Profile step, Steps[5].
            for (var i = 2; i <= 5; i++)
            {
                Phone.Tap("[tap] Next");
            }
            // Going back closes the tour and shows the side menu open behind it.
            Assert.True(Phone.Do("back").Shows("[tap] Log Out"));
        }
    }
}
