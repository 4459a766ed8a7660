/*
 * Shell that binds its own view to itself, exposes a Primary value read from a resource, and
 * offers commands to leave for the login page or open the profile page through a route registered
 * at construction.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using TorsaNor.InnovativeResource;
using TorsaNor.Views;
using Xamarin.Forms;

namespace TorsaNor
{
    public partial class AppShell : Shell
    {
        public Dictionary<string, Type> Routes { get; } = new Dictionary<string, Type>();
        private string primary;


        public AppShell()
        {
            InitializeComponent();
            // Registering here, before any command runs, ensures the "ProfilePage" route used by
            // NavigateToProfilePageAsync resolves.
            RegisterRoutes();
            BindingContext = this;
            Primary = InnovativeResource.InnovativeResource.PrmaryResourses;
        }


        public string Primary
        {
            get => primary;
            set => primary = value;
        }

        /// <summary>
        /// Each read of this getter builds a new Command instance.
        /// </summary>
        public static ICommand CommandToLogin => new Command(async () => await NavigateToLoginPageAsync().ConfigureAwait(true));

        public static ICommand CommandToviewProfile => new Command(async () => await NavigateToProfilePageAsync().ConfigureAwait(true));
        private static void RegisterRoutes()
        {
#pragma warning disable CA1307 // Specify StringComparison for clarity
            Routing.RegisterRoute("ProfilePage", typeof(ProfilePage));
#pragma warning restore CA1307 // Specify StringComparison for clarity
        }


        private static async Task NavigateToLoginPageAsync()
        {
            // Replacing MainPage swaps out the whole shell instead of pushing onto it.
            Application.Current.MainPage = new NavigationPage(new LoginPage());

            // The awaited task is already complete, so the method finishes synchronously.
            await Task.FromResult<object>(null).ConfigureAwait(true);
        }


        public static async Task NavigateToProfilePageAsync()
        {
            Shell.Current.FlyoutIsPresented = false;
            // The string must match the route name registered in RegisterRoutes.
            await Shell.Current.GoToAsync("ProfilePage").ConfigureAwait(true);

        }

    }

}
