/*
 * Routes the app at startup. The page shows a spinner and starts GetConfiguration. When online,
 * that method fetches the user configuration, stores it in static ConstantsFiels fields for later
 * pages, and replaces Application.Current.MainPage. Checks run in order: no user goes to login, a
 * reset flag to password reset, unfinished setup to first-time setup, and a dealership account or
 * more than one vehicle to the vehicle toggle. Otherwise the first vehicle is selected and the
 * main container opens. When offline, an alert is shown and the main page stays as it is.
 */
using System;
using System.Globalization;
using TorsaNor.InnovativeResource;
using TorsaNor.Services;
using TorsaNor.Utilities;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigSetupPage : ContentPage
    {
        /// <summary>
        /// Bindable flag that, through OnPropertyChanged, sets both the page's visibility and the
        /// spinner from one value.
        /// </summary>
        public static readonly BindableProperty IsVisibleAndIsRunningProperty =
            BindableProperty.Create(
                propertyName: "IsVisibleAndIsRunning",
                returnType: typeof(bool),
                declaringType: typeof(bool),
                defaultValue: default(bool),
                defaultBindingMode: BindingMode.OneWay);

        public ConfigSetupPage()
        {
            _ = Application.Current.On<iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
            InitializeComponent();
            IsVisible = false;
            activityIndicator.IsRunning = true;
            // The task is discarded rather than awaited, so the constructor goes on at once, and
            // the page becomes visible before the fetch and routing finish.
            _ = GetConfiguration().ConfigureAwait(true);
            IsVisible = true;
        }

        public bool IsVisibleAndIsRunning
        {
            get => (bool)GetValue(IsVisibleAndIsRunningProperty);
            set => SetValue(IsVisibleAndIsRunningProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only a change to this property's name syncs visibility and spinner; every other
            // property change just goes to the base handler.
            if (propertyName == IsVisibleAndIsRunningProperty.PropertyName)
            {
                IsVisible = IsVisibleAndIsRunning;
                activityIndicator.IsRunning = IsVisibleAndIsRunning;
            }
        }

        public static async System.Threading.Tasks.Task GetConfiguration()
        {
            try
            {
                // Read before any navigation. With the default of false, an unset preference
                // counts as "guide not yet seen", so the welcome guide is shown.
                var IsGuide = Preferences.Get(InnovativeResource.InnovativeResource.IsGuideTour, false);
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    ConstantsFiels.GetCongigurationList = await GetUserConfigurationService.GetUserConfiguration().ConfigureAwait(true);
                    if (ConstantsFiels.GetCongigurationList.User is null)
                    {
                        Application.Current.MainPage = new LoginPage();
                    }
                    else
                    {
                        ConstantsFiels.newAccountId = ConstantsFiels.GetCongigurationList.Account.Id;
                        // The user id is stored as an invariant-culture string, so the saved text
                        // does not depend on the device locale.
                        Preferences.Set(InnovativeResource.InnovativeResource.APIParameter, (Convert.ToString(ConstantsFiels.GetCongigurationList.User.Id, CultureInfo.InvariantCulture)));
                        if (ConstantsFiels.GetCongigurationList.User.IsReset)
                        {
                            Application.Current.MainPage = new ResetPasswordPage();
                        }
                        else
                        {
                            if (!ConstantsFiels.GetCongigurationList.User.HasCompletedSetup)
                            {
                                Application.Current.MainPage = new FirstTimeSetupPage();
                            }
                            else
                            {
                                if (ConstantsFiels.GetCongigurationList.Account.IsDealership)
                                {
                                    Application.Current.MainPage = new ToggleVehicle();
                                }
                                else if (ConstantsFiels.GetCongigurationList.Vehicles.Count > 1)
                                {
                                    Application.Current.MainPage = new ToggleVehicle();
                                }
                                else
                                {
                                    // This branch is reached with a non-dealership account and a
                                    // vehicle count of at most one; this vehicle becomes the
                                    // current vehicle for the pages that follow.
                                    ConstantsFiels.Currentvehicle = ConstantsFiels.GetCongigurationList.Vehicles[0];
                                    Application.Current.MainPage = new MasterContainerPage();
                                    if (!IsGuide)
                                    {
                                        // Pushed after MainPage is replaced, so the animated
                                        // welcome popup appears over the new main container.
                                        await PopupNavigation.Instance.PushAsync(new GuidePageWelcome(), true).ConfigureAwait(true);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Offline case: no request is made, ConstantsFiels is left unchanged and the
                    // alert uses the existing main page.
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.InternetConnetionHeader, InnovativeResource.InnovativeResource.InternetConnectionMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
            }
            catch (Exception e)
            {
                // Exceptions from the fetch, the page constructors or the popup all end here, so
                // the task started in the constructor does not fault.
                HandleException.GlobalError(e);
            }
        }
    }
}
