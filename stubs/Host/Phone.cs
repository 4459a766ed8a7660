// Stand-in for the phone: sets Xamarin.Forms going without a device, runs the app on one main thread,
// and lets a person (Program) or a test look at the screen and touch it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TorsaNor.Host
{
    public sealed class Phone
    {
        private static readonly object Gate = new object();
        private static Phone current;

        private readonly List<AlertArgumentsView> alerts = new List<AlertArgumentsView>();

        private Phone()
        {
            Loop = new MainLoop();
            var platform = new PhonePlatform(Loop);
            Device.PlatformServices = platform;
            Device.Info = new PhoneScreenInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(platform);
            Loop.Invoke(() => MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => alerts.Add(new AlertArgumentsView(alert))));
        }

        public MainLoop Loop { get; }

        public Application App { get; private set; }

        /// <summary>Sets the platform going, once per process.</summary>
        public static Phone Start()
        {
            lock (Gate)
            {
                return current ??= new Phone();
            }
        }

        /// <summary>Starts the app as a phone does, and waits until its first screen has settled.</summary>
        public Screen Launch(Func<Application> createApp)
        {
            Loop.Invoke(() =>
            {
                alerts.Clear();
                while (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                }
                App = createApp();
                App.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                    {
                        // A phone's platform shows a new main page in place of everything, modal pages too.
                        while (App.MainPage.Navigation.ModalStack.Count > 0)
                        {
                            App.MainPage.Navigation.PopModalAsync(false);
                        }
                        Enable(App.MainPage);
                    }
                };
                App.ModalPushed += (sender, e) => Enable(e.Modal);
                Enable(App.MainPage);
            });
            return Settle();
        }

        /// <summary>Waits until the app has nothing left to do (timers aside, at most the given time) and shows the screen.</summary>
        public Screen Settle(double maxSeconds = 15)
        {
            Loop.WaitUntilSettled(TimeSpan.FromSeconds(maxSeconds));
            return Read();
        }

        public Screen Read() => Loop.Invoke(() =>
        {
            var screen = Screen.Read(App, alerts.FirstOrDefault());
            // A page is marked as shown on the platform, so that its alerts are delivered.
            Enable(screen.Page);
            return screen;
        });

        /// <summary>
        /// Carries out one command as the terminal takes it: tap N, type N TEXT, pick N ITEM, switch N,
        /// back, network on|off, or a button of the alert shown; then waits until the app has settled.
        /// </summary>
        public Screen Do(string command)
        {
            Loop.Invoke(() => Run(command.Trim()));
            return Settle();
        }

        public Screen Tap(string text) => Do("tap " + Read().Find(text).Number);

        public Screen Type(string text, string value) => Do($"type {Read().Find(text).Number} {value}");

        public Screen Pick(string text, string choice) => Do($"pick {Read().Find(text).Number} {choice}");

        private void Run(string command)
        {
            var screen = Screen.Read(App, alerts.FirstOrDefault());
            var words = command.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var verb = words.Length > 0 ? words[0].ToLowerInvariant() : "";
            if (screen.Alert != null)
            {
                // An alert is modal: only one of its buttons answers it.
                screen.Alert.Answer(command);
                alerts.RemoveAt(0);
                return;
            }
            if (verb == "back")
            {
                Back();
                return;
            }
            if (verb == "network" && words.Length == 2 && (words[1] == "on" || words[1] == "off"))
            {
                Xamarin.Essentials.Connectivity.NetworkAccess = words[1] == "on" ? Xamarin.Essentials.NetworkAccess.Internet : Xamarin.Essentials.NetworkAccess.None;
                return;
            }
            if (words.Length < 2 || !int.TryParse(words[1], NumberStyles.None, CultureInfo.InvariantCulture, out var number))
            {
                throw new ArgumentException("Commands: tap N, type N TEXT, pick N ITEM, switch N, back, network on|off, or a button of the alert shown.");
            }
            var item = screen[number];
            var argument = words.Length > 2 ? words[2] : "";
            var action = verb switch
            {
                "tap" => item.Tap,
                "type" => item.Type == null ? null : () => item.Type(argument),
                "pick" => item.Pick == null ? null : () => item.Pick(argument),
                "switch" => item.Toggle,
                _ => throw new ArgumentException($"Unknown command \"{verb}\"."),
            };
            (action ?? throw new ArgumentException($"Element {number} does not take \"{verb}\"."))();
        }

        /// <summary>The phone's back button: closes the top popup, else the top modal page, else goes back a page.</summary>
        private void Back()
        {
            var popups = Rg.Plugins.Popup.Services.PopupNavigation.Instance;
            if (popups.PopupStack.Count > 0)
            {
                popups.PopAsync();
            }
            else if (App.MainPage.Navigation.ModalStack.Count > 0)
            {
                App.MainPage.Navigation.PopModalAsync();
            }
            else if (App.MainPage is NavigationPage navigation && navigation.StackDepth > 1)
            {
                navigation.PopAsync();
            }
        }

        private static void Enable(Page page)
        {
            for (Element element = page; element != null; element = element.Parent)
            {
                if (element is VisualElement visual)
                {
                    visual.IsPlatformEnabled = true;
                }
            }
        }
    }
}
