/*
 * Drives the phone through the gallery and trip screens with the Phone helper, then checks trimmed
 * screen lines, alerts, captured e-mails and live map objects. Lines filters item texts by prefix,
 * and TypeInto reads the screen fresh before it types into the n-th element of a kind. Until polls
 * the settled screen because playback moves on its own clock. Tests that hook Email.Composed
 * unhook in finally so later tests collect nothing. Each test signs in first, and the gallery and
 * trip tests open their page before they type into it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using TorsaNor.Host;
using Xamarin.Essentials;
using Xunit;
using R = TorsaNor.InnovativeResource.InnovativeResource;

namespace TorsaNor.Tests
{
    /// <summary>The gallery (image icon) with its sharing, and the trips (route icon) with their playback.</summary>
    public class GalleryAndTripsTests : PhoneTest
    {
        /// <summary>
        /// Exact refusal both pages show when the window's end comes before its start; the tests
        /// cause it by typing 0:00 as the end time of a one-day window.
        /// </summary>
        const string Refused = "The start of the period must come before its end.";

        /// <summary>
        /// Today plus the given number of days, as yyyy-MM-dd in the invariant culture, which is
        /// how the date entries render; Day(-1) is yesterday and Day(-3) three days back.
        /// </summary>
        static string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        /// <summary>
        /// Full address of a seeded photo, so a list line can be matched with Contains whatever
        /// text surrounds the address.
        /// </summary>
        static string Photo(string file) => R.URI + "/photos/" + file;

        /// <summary>
        /// Texts are trimmed before the prefix test, so leading spaces never hide an item, and an
        /// empty prefix returns every item; Lines(screen, "pin ") gives the pins in screen order.
        /// </summary>
        static string[] Lines(Screen screen, string start) => screen.Items.Select(i => i.Text.Trim()).Where(t => t.StartsWith(start)).ToArray();

        /// <summary>Where a map line's pin stands.</summary>
        static string At(string pin) => pin.Substring(pin.LastIndexOf(" at ") + 4);

        /// <summary>Types into the n-th element of a kind: the end date is the second "[date]".</summary>
        Screen TypeInto(string kind, int n, string value) =>
            Phone.Do($"type {Phone.Read().Items.Where(i => i.Text.StartsWith(kind)).ElementAt(n).Number} {value}");

        /// <summary>Reads the screen until it meets the condition; the playback steps once a second.</summary>
        Screen Until(Func<Screen, bool> condition)
        {
            // At most fifty reads with a 100 ms sleep after each failed one, about five seconds in
            // all, so a playback that steps once a second has several steps in which to show a
            // change.
            for (var i = 0; i < 50; i++, Thread.Sleep(100))
            {
                // The screen is settled again on every pass, so the condition always sees the
                // latest state.
                var screen = Phone.Settle();
                if (condition(screen)) return screen;
            }
            // The failure carries a fresh Read, so a failed run shows what the screen last held.
            throw new Xunit.Sdk.XunitException("The screen did not change as expected:\n" + Phone.Read());
        }

        [Fact]
        public void TheGalleryFiltersEnlargesAndSharesTheImagesOfTheLastDay()
        {
            // Every e-mail the app composes lands here; the handler is kept in a variable so the
            // same delegate can be removed in finally.
            var mails = new List<EmailMessage>();
            Action<EmailMessage> composed = mails.Add;
            Email.Composed += composed;
            try
            {
                SignInToDashboard();
                var screen = Phone.Tap("images.png");
                // The default window is the last day, which holds four seeded images.
                Assert.Equal(4, Lines(screen, "[item]").Length);
                // The event picker offers the select prompt and exactly these three event types.
                Assert.True(screen.Shows($"({R.SelectEventKey} | Glass break | Motion detected | Photo requested)"));

                // Glass break leaves a single item, the glass-break truck photo.
                Assert.Contains(Photo("truck-glass-2.png"), Assert.Single(Lines(Phone.Pick("[picker] Event", "Glass break"), "[item]")));
                Assert.Equal(4, Lines(Phone.Pick("[picker] Event", R.SelectEventKey), "[item]").Length);
                Phone.Pick("[picker] Event", "Motion detected");
                // After Motion detected is picked, a refresh lists all four images again.
                Assert.Equal(4, Lines(Phone.Tap("ic_refresh.png"), "[item]").Length);

                screen = Phone.Tap("[tap] " + Photo("truck-glass-2.png"));
                // The enlarged view replaces the list, so no items remain on screen.
                Assert.Empty(Lines(screen, "[item]"));
                Assert.True(screen.Shows("(image " + Photo("truck-glass-2.png")));
                Assert.True(screen.Shows("Glass break"));
                // The fifth screen item holds the received time as month/day/year and 12-hour
                // clock with AM or PM.
                var received = DateTime.ParseExact(screen.Items[4].Text, "MM/dd/yyyy hh:mm tt", CultureInfo.InvariantCulture);
                // The seed places this image about three hours back; the range allows two minutes
                // of slack before that mark.
                Assert.InRange(received, DateTime.Now.AddHours(-3).AddMinutes(-2), DateTime.Now.AddHours(-3));

                // Sharing, cancelling back to the four-image list, then sharing again gives two
                // mails: the first holds the glass-break image and the second a motion image.
                Phone.Tap("[tap] ic_share");
                Assert.Equal(4, Lines(Phone.Tap("ic_cancel.png"), "[item]").Length);
                Phone.Tap("[tap] ic_share");

                Assert.Equal(2, mails.Count);
                // Both mails carry the share subject, and the body is the share text followed by
                // the vehicle's name.
                Assert.All(mails, m => Assert.Equal(R.ImageShareSubKey, m.Subject));
                Assert.All(mails, m => Assert.Equal(R.ImageShareBodyKey + "2019 Ford F-150", m.Body));
                // Each mail must carry exactly one attachment, whose path is then read from disk.
                var files = mails.Select(m => Assert.Single(m.Attachments).FullPath).ToList();
                Assert.Equal(new[] { "truck-glass-2.png", "truck-motion-1.png" }, files.Select(Path.GetFileName));
                // The first four bytes of each file must be the PNG signature, so real image files
                // were written.
                Assert.All(files, f => Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(f).Take(4)));
            }
            finally
            {
                Email.Composed -= composed;
            }
        }

        [Fact]
        public void AnEmptyGalleryWindowSaysSoAndAReversedOneShowsTheRefusal()
        {
            SignInToDashboard();
            Phone.Tap("images.png");
            // Moving the end date to yesterday leaves the window empty, and the no-data alert
            // appears.
            AssertAlert(TypeInto("[date]", 1, Day(-1)), R.ErrorNoDataFound);
            var screen = Answer();
            Assert.Empty(Lines(screen, "[item]"));
            // With no images, the event picker offers only its select prompt.
            Assert.True(screen.Shows($"({R.SelectEventKey})"));
            // End time 0:00 puts the end before the start, which brings the refusal.
            AssertAlert(TypeInto("[time]", 1, "0:00"), Refused);

            // Offline, the alert says so and no earlier answer follows it.
            Answer();
            Phone.Do("network off");
            // Answers the connection alert and checks that no earlier answer is shown after it.
            AnswerOfflineAlert(TypeInto("[time]", 1, "1:00"));
        }

        [Fact]
        public void TripsOfTheLastDayStandUnderTheirDatesWithoutAnUnassignedDriver()
        {
            SignInToDashboard();
            // The route icon opens the trip list for the default window of the last day.
            var rows = Lines(Phone.Tap("Route"), "[item]");
            // The truck's trips of the last day, 0.3, 2.5 and 6 hours ago; the second has no driver.
            var hours = new[] { 0.3, 2.5, 6 };
            // Each row starts with its driver and a separator; the trip without a driver has no
            // prefix.
            var drivers = new[] { "Olivia Owner · ", "", "Marco Owner · " };
            Assert.Equal(3, rows.Length);
            // A date header appears only on a day's first row: if 0.3 and 2.5 hours ago fall on
            // the same day, row 1 reads "[item] Distance…" with no date.
            string previous = null;
            for (var i = 0; i < rows.Length; i++)
            {
                var date = DateTime.Now.AddHours(-hours[i]).ToString("dddd, MMMM d", CultureInfo.InvariantCulture);
                // Row 0, for example, reads "[item] <weekday, month day> · <first driver> ·
                // Distance…".
                Assert.StartsWith("[item] " + (date != previous ? date + " · " : "") + drivers[i] + "Distance", rows[i]);
                previous = date;
            }
            // The unassigned trip names its missing driver further along its row.
            Assert.Contains("Driver · " + R.NoDriverAssignedKey, rows[1]);

            // The window ends at the chosen end date and time: an hour ago leaves out the trip of 0.3 hours ago.
            var end = DateTime.Now.AddHours(-1);
            // An hour ago falls on yesterday just after midnight, so the end date must then move
            // back as well.
            if (end.Date != DateTime.Today)
            {
                TypeInto("[date]", 1, Day(-1));
            }
            // H:mm gives an hour without a leading zero, as the time entry expects.
            rows = Lines(TypeInto("[time]", 1, end.ToString("H:mm", CultureInfo.InvariantCulture)), "[item]");
            Assert.Equal(2, rows.Length);
            // The 7.4 mi trip is the one 0.3 hours ago, the one left out.
            Assert.DoesNotContain(rows, row => row.Contains("7.4 mi"));
        }

        [Fact]
        public void TheTripsEndIsHeldAtTheStartDayAndAReversedWindowShowsTheRefusal()
        {
            SignInToDashboard();
            Phone.Tap("Route");
            // An end date three days back lies before the start day.
            var screen = TypeInto("[date]", 1, Day(-3));
            // The end date is pulled forward to yesterday, the start day, instead of staying three
            // days back.
            Assert.Equal("[date] " + Day(-1), Lines(screen, "[date]")[1]);
            // An end held at the start day finds no trips, which brings the no-trips alert.
            AssertAlert(screen, R.AfterTripsNoFoundKey);
            Assert.Empty(Lines(Answer(), "[item]"));
            // With both ends on one day, an end of 0:00 lies before the start.
            AssertAlert(TypeInto("[time]", 1, "0:00"), Refused);

            // Offline, the alert says so and no earlier answer follows it.
            Answer();
            Phone.Do("network off");
            // The offline case must show the connection alert and no answer kept from before it.
            AnswerOfflineAlert(TypeInto("[time]", 1, "1:00"));
        }

        [Fact]
        public void TripsAndImagesAreThoseOfTheChosenVehicle()
        {
            // This user has several vehicles and first chooses one; cancel_white closes what opens
            // after the choice.
            SignIn(Tom, TomPassword);
            Phone.Tap("[tap] 2018 Toyota RAV4");
            Phone.Tap("cancel_white.png");
            // The chosen vehicle has one trip, whose row names its driver.
            Assert.Contains("Jenna Two", Assert.Single(Lines(Phone.Tap("Route"), "[item]")));
            Phone.Tap("ic_cancel.png");
            // The same vehicle has one image, its motion photo.
            Assert.Contains(Photo("suv-motion-7.png"), Assert.Single(Lines(Phone.Tap("images.png"), "[item]")));
        }

        [Fact]
        public void APlaybackStepsAlongTheRouteAndPausesStopsAndCloses()
        {
            SignInToDashboard();
            Phone.Tap("Route");
            // The opened screen is kept so its map can be inspected after the page is closed.
            var opened = Phone.Tap("[tap] Olivia Owner · Distance · 7.4 mi");
            var screen = Until(s => s.Shows("Trip started"));
            var pins = Lines(screen, "pin ");
            // Pin 0 is the moving vehicle, which starts on the route's start; pin 1 is the end;
            // pin 2 marks the start and never moves.
            var (start, end) = (At(pins[0]), At(pins[1]));
            // The map opens centred on the start at zoom 13.
            Assert.StartsWith($"[map Street at {start} zoom 13", Lines(opened, "[map")[0]);
            Assert.Equal(3, pins.Length);
            Assert.Equal(start, At(pins[2]));
            // Before it moves, the only line is the route from start to end.
            Assert.EndsWith($"from {start} to {end}", Assert.Single(Lines(screen, "line ")));
            Assert.True(screen.Shows("200 W Washington St, Phoenix, AZ") && screen.Shows("3400 E Sky Harbor Blvd, Phoenix, AZ"));
            Assert.True(screen.Shows("18 min") && screen.Shows("7.4 mi") && screen.Shows("[tap] " + R.PauseImage));
            // The time stamp of the first point is the trip's start time.
            var stamp = Lines(screen, "").Single(t => t.EndsWith(" - Trip started"));
            // The started stamp's time part also stands alone as a screen line.
            Assert.Contains(stamp.Substring(0, stamp.IndexOf(" - ")), Lines(screen, ""));

            screen = Until(s => At(Lines(s, "pin ")[0]) != start);
            // Once the vehicle moves, the started text and the zero progress are gone.
            Assert.False(screen.Shows("Trip started") || screen.Shows("[progress 0 %]"));
            // The black traced line grows from the start behind the vehicle (a step or more, as the clock goes).
            Assert.Matches($@"^line #FF000000 of \d+ points from {Regex.Escape(start)}", Lines(screen, "line ")[1]);

            // Pausing records where the vehicle stands.
            var paused = At(Lines(Phone.Tap(R.PauseImage), "pin ")[0]);
            // 1.5 s is more than one step, so a running playback would have moved.
            Thread.Sleep(1500);
            screen = Phone.Settle();
            Assert.Equal(paused, At(Lines(screen, "pin ")[0]));
            Assert.True(screen.Shows("[tap] " + R.PlayImage));
            Phone.Tap(R.PlayImage);
            screen = Until(s => At(Lines(s, "pin ")[0]) != paused);
            // Two lines on the map, the route and the traced line, however many steps were taken.
            Assert.Equal(2, ((Xamarin.Forms.GoogleMaps.Map)screen.Find("[map").Element).Polylines.Count);

            // Stop puts the vehicle back on the start, drops the traced line, resets progress to 0
            // % and restores the started stamp and the play button.
            screen = Phone.Tap("ic_stop");
            Assert.Equal(start, At(Lines(screen, "pin ")[0]));
            Assert.EndsWith($"from {start} to {end}", Assert.Single(Lines(screen, "line ")));
            Assert.True(screen.Shows("[progress 0 %]") && screen.Shows(stamp) && screen.Shows("[tap] " + R.PlayImage));

            // Closing the playback returns to the trip list.
            Assert.Equal("TripsPage", PageOf(Phone.Tap("ic_cancel.png")));

            // The next playback runs on its own map and leaves the closed one where it stopped.
            var closed = (Xamarin.Forms.GoogleMaps.Map)opened.Find("[map").Element;
            // Where the closed map's vehicle stopped; a second playback must not move it.
            var stopped = closed.Pins[0].Position;
            Phone.Tap("[tap] Marco Owner · Distance");
            start = At(Lines(Until(s => s.Shows("Trip started")), "pin ")[0]);
            // The second playback has stepped at least once before the closed map is checked.
            Until(s => At(Lines(s, "pin ")[0]) != start);
            Assert.Equal(stopped, closed.Pins[0].Position);
        }
    }
}
