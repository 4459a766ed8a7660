/*
 * Runs the login screen: it holds the bound input, error and password-visibility state, validates
 * the entered email and password, stores the credentials, loads the user configuration and picks
 * the app's next main page. On construction it refills the fields from remembered values when the
 * IsRememberMe preference is set. OnLoginClicked is the main path: validate, save credentials,
 * require internet, fetch the configuration into the shared ConstantsFiels, register the device,
 * then route by the user, account and vehicle data. Sign-up and forgot-password navigation share
 * the isClickable flag, so a second tap during a push is ignored.
 */
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TorsaNor.InnovativeResource;
using TorsaNor.Services;
using TorsaNor.Utilities;
using TorsaNor.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
namespace TorsaNor.ViewModels
{
    /// <summary>
    /// Login view model.
    /// </summary>
	public class LoginViewModel : BaseViewModel
	{
        #region parameters
        string userName;
		string password;
		string userNameError;
		string passwordError;
		string dynamicPasswordImage;
        /// <summary>
        /// Shared by OnSignUp and OnForgetPasswodClick: it is cleared while either one awaits its
        /// push, so a tap on either command during that time does nothing.
        /// </summary>
        private bool isClickable = true;
        /// <summary>
        /// Must be set by whoever creates the view model before the forgot-password command runs;
        /// only OnForgetPasswodClick uses it.
        /// </summary>
        internal INavigation Navigation;
        bool isUserErrorVisible;
		bool isPasswordErrorVisible;
		/// <summary>
		/// Starts true in the constructor and is flipped only by OnShowPasswordClick, always
		/// together with DynamicPasswordImage.
		/// </summary>
		bool isPasswordVisible;

        #endregion
        #region Commands

        Command cmdForLogin = null;
		Command cmdForSignUp = null;
		Command cmdForForgotPassword = null;
		Command cmdForShowPassword = null;
        #endregion
        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="LoginViewModel"/> class.
        /// </summary>
        public LoginViewModel()
        {
            try
            {
                IsPasswordVisible = true;
				DynamicPasswordImage = InnovativeResource.InnovativeResource.CloseEyeImage;
				// Both error labels start hidden; only OnLoginClicked shows them.
				IsPasswordErrorVisible = IsUserErrorVisible = false;
				if (IsRememberMe)
				{
					// Defaults to an empty string, so the setter's Length check does not see null
					// here.
					UserName = Preferences.Get(InnovativeResource.InnovativeResource.RememberUserNameValue, string.Empty);
					// The remembered password is in secure storage; the field is filled when it has been read.
					SecureStorage.GetAsync(InnovativeResource.InnovativeResource.RememberPasswordValue).ContinueWith(read => Password = read.Result ?? string.Empty, TaskScheduler.FromCurrentSynchronizationContext());

				}
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        /// <value>The user name.</value>
        public string UserName
		{
			get { return userName; }
			set
			{
				userName = value;
				// A non-empty value hides the user error set by OnLoginClicked; clearing the field
				// again does not bring the error back until the next login attempt.
				if (userName.Length > 0) { IsUserErrorVisible = false; }
				OnPropertyChanged("UserName");
			}
		}
		/// <summary>
		/// Gets or sets the password.
		/// </summary>
		/// <value>The password.</value>
		public string Password
		{
			get { return password; }
			set
			{
				password = value;
				// Same rule as UserName, applied to the password error.
				if (password.Length > 0) { IsPasswordErrorVisible = false; }
				OnPropertyChanged("Password");
			}
		}
		/// <summary>
		/// Gets or sets the user name error.
		/// </summary>
		/// <value>The user name error.</value>
		public string UserNameError
		{
			get { return userNameError; }
			set
			{
				userNameError = value;
				OnPropertyChanged("UserNameError");
			}
		}
		/// <summary>
		/// Gets or sets the password error.
		/// </summary>
		/// <value>The password error.</value>
		public string PasswordError
		{
			get { return passwordError; }
			set
			{
				passwordError = value;
				OnPropertyChanged("PasswordError");

			}
		}
		/// <summary>
		/// Gets or sets the dynamic password image.
		/// </summary>
		/// <value>The dynamic password image.</value>
		public string DynamicPasswordImage
		{
			get { return dynamicPasswordImage; }
			set
			{
				dynamicPasswordImage = value;
				OnPropertyChanged("DynamicPasswordImage");

			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="LoginViewModel"/> is user error visible.
		/// </summary>
		/// <value><c>true</c> if is user error visible; otherwise, <c>false</c>.</value>
		public bool IsUserErrorVisible
		{
			get { return isUserErrorVisible; }
			set
			{
				isUserErrorVisible = value;
				OnPropertyChanged("IsUserErrorVisible");
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="LoginViewModel"/> is password error visible.
		/// </summary>
		/// <value><c>true</c> if is password error visible; otherwise, <c>false</c>.</value>
		public bool IsPasswordErrorVisible
		{
			get { return isPasswordErrorVisible; }
			set
			{
				isPasswordErrorVisible = value;
				OnPropertyChanged("IsPasswordErrorVisible");
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="LoginViewModel"/> is remember me.
		/// </summary>
		/// <value><c>true</c> if is remember me; otherwise, <c>false</c>.</value>
		public bool IsRememberMe
		{
			get
			{
				// There is no backing field: every read and write goes straight to Preferences
				// under the key IsRememberMe, defaulting to false, so the choice survives restarts
				// and is shared by every instance.
				return Preferences.Get("IsRememberMe", false);
			}

			set
			{
				Preferences.Set("IsRememberMe", value);
				OnPropertyChanged("IsRememberMe");
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="LoginViewModel"/> is password visible.
		/// </summary>
		/// <value><c>true</c> if is password visible; otherwise, <c>false</c>.</value>
		public bool IsPasswordVisible
		{
			get { return isPasswordVisible; }
			set
			{
				isPasswordVisible = value;
				OnPropertyChanged("IsPasswordVisible");
			}
		}
		#endregion
		//View Model Command

		/// <summary>
		/// Gets the command for login.
		/// </summary>
		/// <value>The command for login.</value>

		public Command CommandForLogin
		{
			get
			{
				if (cmdForLogin == null)
				{
					// Created once and cached; OnLoginClicked wraps its own work in a try/catch.
					cmdForLogin = new Command(async () =>
					{
						await OnLoginClicked();
					});
				}
				return cmdForLogin;
			}

		}
		/// <summary>
		/// Gets the command for sign up.
		/// </summary>
		/// <value>The command for sign up.</value>
		public Command CommandForSignUp
		{
			get
			{
				if (cmdForSignUp == null)
				{
					cmdForSignUp = new Command(() =>
					{
						OnSignUp();
					});
				}
				return cmdForSignUp;
			}

		}
		/// <summary>
		/// Gets the command for forget passsword.
		/// </summary>
		/// <value>The command for forget passsword.</value>
		public Command CommandForForgetPasssword
		{
			get
			{
				if (cmdForForgotPassword == null)
				{
					cmdForForgotPassword = new Command(() =>
					{
						OnForgetPasswodClick();
					});
				}
				return cmdForForgotPassword;
			}

		}
		/// <summary>
		/// Gets the command for show password.
		/// </summary>
		/// <value>The command for show password.</value>
		public Command CommandForShowPassword
		{
			get
			{
				if (cmdForShowPassword == null)
				{
					cmdForShowPassword = new Command(() =>
					{
						OnShowPasswordClick();
					});
				}
				return cmdForShowPassword;
			}

		}
        #region Local Methods

        /// <summary>
        /// Raises the on login clicked event.
        /// </summary>
        private async Task OnLoginClicked()
        {
            try
            {
                
                Regex regex = new Regex(@"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\]?)$");
                // Checks run in order, and the first failure sets its error text, shows it and
                // returns. Example: an empty user name with an empty password shows only the user
                // name error. A malformed address with an empty password shows the password error,
                // because the format check comes last.
                if (UserName == null || UserName.Length == 0)
                {
                    UserNameError = InnovativeResource.InnovativeResource.LoginEmail;
                    IsUserErrorVisible = true; return;
                }
                else if (Password == null || Password.Length == 0)
                {
                    PasswordError = InnovativeResource.InnovativeResource.LoginPassword;
                    IsPasswordErrorVisible = true; return;
                }
                else if (regex.IsMatch(UserName) == false)
                {
                    UserNameError = InnovativeResource.InnovativeResource.LoginValidEmail;
                    IsUserErrorVisible = true;
                    return;
                }
                else
                {
                    // With remember-me on, the user name goes to Preferences and the password to
                    // SecureStorage for the constructor to restore. With it off, both are
                    // overwritten with empty strings, so nothing is restored later.
                    if (IsRememberMe)
                    {
                        Preferences.Set(InnovativeResource.InnovativeResource.RememberUserNameValue, UserName);
                        await SecureStorage.SetAsync(InnovativeResource.InnovativeResource.RememberPasswordValue, Password);

                    }
                    else
                    {
                        Preferences.Set(InnovativeResource.InnovativeResource.RememberUserNameValue, string.Empty);
                        await SecureStorage.SetAsync(InnovativeResource.InnovativeResource.RememberPasswordValue, string.Empty);

                    }
                    // Every exit below clears IsBusy again: the successful route, a missing user,
                    // no internet, and the catch.
                    IsBusy = true;
                    // These credentials are written before the network check, so they are stored
                    // even when the device is offline or the server returns no user.
                    Preferences.Set(InnovativeResource.InnovativeResource.NewBasicAuthUserId, UserName);
                    await SecureStorage.SetAsync(InnovativeResource.InnovativeResource.NewBasicAuthPassword, Password);
                    // A password that an earlier version kept in plain preferences is blanked there.
                    Preferences.Set(InnovativeResource.InnovativeResource.NewBasicAuthPassword, InnovativeResource.InnovativeResource.DefaultValue);
                    Preferences.Set(InnovativeResource.InnovativeResource.RememberPasswordValue, InnovativeResource.InnovativeResource.DefaultValue);
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        // Replaces the shared configuration that other view models read, such as
                        // the guide skip command. The device is registered right after, before the
                        // user is checked, so registration is attempted even when the
                        // configuration has no user.
                        ConstantsFiels.GetCongigurationList = await GetUserConfigurationService.GetUserConfiguration();
                        await RegisterMobileDevice();
                        if (ConstantsFiels.GetCongigurationList.User != null)
						{
                            // Formatted with the invariant culture, so the stored text of the user
                            // id does not depend on the device locale.
                            Preferences.Set(InnovativeResource.InnovativeResource.APIParameter, Convert.ToString(ConstantsFiels.GetCongigurationList.User.Id, System.Globalization.CultureInfo.InvariantCulture));
                            ConstantsFiels.newAccountId = ConstantsFiels.GetCongigurationList.Account.Id;
                            IsBusy = false;
                            Preferences.Set(InnovativeResource.InnovativeResource.IsLoginKey, InnovativeResource.InnovativeResource.IsLoginTrue);
                            Boolean isGuide = Preferences.Get(InnovativeResource.InnovativeResource.IsGuideTour, false);
                            // The routing order decides the first page. A reset user goes to
                            // ResetPasswordPage, then an incomplete setup goes to
                            // FirstTimeSetupPage, then a dealership account or more than one
                            // vehicle goes to ToggleVehicle. Only otherwise does the single
                            // vehicle become current. Example: a dealership account with one
                            // vehicle and completed setup still lands on ToggleVehicle.
                            if (ConstantsFiels.GetCongigurationList.User.IsReset == true)
                            {
                                Application.Current.MainPage = new ResetPasswordPage();
                            }
                            else if (ConstantsFiels.GetCongigurationList.User.HasCompletedSetup == false)
                            {
                                Application.Current.MainPage = new FirstTimeSetupPage();
                            }
                            else if (ConstantsFiels.GetCongigurationList.Account.IsDealership)
                            {
                                Application.Current.MainPage = new ToggleVehicle();
                            }
                            else if (ConstantsFiels.GetCongigurationList.Vehicles.Count > 1)
                            {
                                Application.Current.MainPage = new ToggleVehicle();

                            }
                            else
                            {
                                // Reached when Vehicles holds one entry or none; with none, the
                                // indexing throws and the catch reports it.
                                ConstantsFiels.Currentvehicle = ConstantsFiels.GetCongigurationList.Vehicles[0];
                                Application.Current.MainPage = new MasterContainerPage();
                                // The welcome guide is pushed after the main page is replaced, so
                                // it opens over MasterContainerPage. It is pushed only while the
                                // IsGuideTour preference is false, and the guide's skip command
                                // sets that preference to true.
                                if (!isGuide)
                                {
                                    await PopupNavigation.Instance.PushAsync(new GuidePageWelcome(), true);

                                }
                            }
                        }
                        else
                        {
                            IsBusy = false;

                            // MainPage is still the login page here, so the alert shows over it.
                            await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.LoginErrorMessage, InnovativeResource.InnovativeResource.CancelButton);
                        }

                    }
                    else
                    {
                        IsBusy = false;

                        await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.InternetConnetionHeader, InnovativeResource.InnovativeResource.InternetConnectionMessage, InnovativeResource.InnovativeResource.CancelButton);
                    }
                }


            }
            catch (Exception ex)
            {
                // IsBusy is cleared after reporting, so a failure anywhere in the flow does not
                // leave the busy state on.
                HandleException.GlobalError(ex);
                IsBusy = false;
            }

        }

        /// <summary>
        /// Raises the on sign up event.
        /// </summary>
        private async void OnSignUp()
		{
            try
            {
                // The push is ignored while a previous sign-up or forgot-password push is still
                // awaiting. The registration popup goes through PopupNavigation, unlike
                // ForgetPasswordPage, which goes on the modal stack of Navigation.
                if (isClickable)
                {
                    isClickable = false;
                    await PopupNavigation.Instance.PushAsync(new UserRegistrationPage(), true);
                    isClickable = true;
                }
               
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

		/// <summary>
		/// Raises the on forget passwod click event.
		/// </summary>
		public async void OnForgetPasswodClick()
		{
            try
            {
                if (isClickable)
                {
                    isClickable = false;
                    await Navigation.PushModalAsync(new ForgetPasswordPage());
                    isClickable = true;
                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

		/// <summary>
		/// Raises the on show password click event.
		/// </summary>
		public void OnShowPasswordClick()
		{
            try
            {
                // Each tap flips IsPasswordVisible and sets the eye image to match: true becomes
                // false with the open-eye image, and false becomes true with the closed-eye image.
                if (IsPasswordVisible)
                {
                    IsPasswordVisible = false;
                    DynamicPasswordImage = InnovativeResource.InnovativeResource.OpenEyeImage;

                }
                else
                {
                    IsPasswordVisible = true;
                    DynamicPasswordImage = InnovativeResource.InnovativeResource.CloseEyeImage;

                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
		/// <summary>
		/// Registers the mobile device.
		/// </summary>
		/// <returns>The mobile device.</returns>
		public async Task RegisterMobileDevice()
		{
            try
            {
                // Builds a multipart form from the device name, the platform code from GetPlatform
                // and the stored FCM token. It uploads the form only when internet is available;
                // otherwise the form is built and dropped without any message.
                using (MultipartFormDataContent formData = new MultipartFormDataContent())
                {
                    // Falls back to DefaultValue when no token has been stored yet, so the
                    // registration part is still sent.
                    string fcmToken = Preferences.Get(InnovativeResource.InnovativeResource.FcmToken, InnovativeResource.InnovativeResource.DefaultValue);
                    StringContent Name = new StringContent(DeviceInfo.Name);
                    StringContent Platform = new StringContent(GetPlatform());
                    StringContent RegistrationId = new StringContent(fcmToken);

                    // Name and Platform use literal part names, while the registration id's part
                    // name comes from a resource key.
                    formData.Add(Name, "Name");
                    formData.Add(Platform, "Platform");
                    formData.Add(RegistrationId, InnovativeResource.InnovativeResource.RMDRegistrationIdKey);
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        await RegisterMobileDeviceService.PutRegisterMobileDeive(formData);
                    }
                    Name.Dispose();
                    Platform.Dispose();
                    RegistrationId.Dispose();
                }
            }
            catch (Exception ex)
            {

                // Failures are reported but not rethrown, so OnLoginClicked continues routing even
                // when registration fails.
                HandleException.GlobalError(ex);
            }
		}
        /// <summary>
        /// Gets the platform.
        /// </summary>
        /// <returns>The platform.</returns>
        private static string GetPlatform()
        {
            // Maps Device.RuntimePlatform to the code sent as Platform: iOS gives 2, Android gives
            // 1, and any other platform gives 0.
            switch (Device.RuntimePlatform)
            {
                case "iOS":
                    return "2";
                case "Android":
                    return "1";
                default:
                    return "0";
            }
        }

        #endregion
    }
}
