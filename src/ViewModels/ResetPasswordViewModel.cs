/*
 * View model for the reset-password screen. It holds the new password, its confirmation, the
 * show/hide state and eye image for each field, and the error text the view binds to. Its commands
 * call the handler methods below. On save, OnContinueClick validates the input and sends both
 * values as multipart form fields through UpdatePasswordService. It then reads the shared
 * Helper.IsStatusCode and Helper.ErrorMessage to decide the outcome, and on success replaces the
 * main page according to the cached configuration. Navigation must be assigned before the cancel
 * command runs.
 */
using TorsaNor.InnovativeResource;
using TorsaNor.Services;
using TorsaNor.Utilities;
using TorsaNor.Views;
using Rg.Plugins.Popup.Services;
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorsaNor.ViewModels
{
    public class ResetPasswordViewModel : BaseViewModel
    {
        /// <summary>
        /// Both fields start with the visible flag true and the closed-eye image. The toggle
        /// methods always change a flag and its image together, so these pairs must start matched.
        /// </summary>
        public ResetPasswordViewModel()
        {
            try
            {
                IsPasswordVisible = true;
                DynamicPasswordImage = InnovativeResource.InnovativeResource.CloseEyeImage;
                IsConfirmPasswordVisible = true;
                DynamicConfirmPasswordImage = InnovativeResource.InnovativeResource.CloseEyeImage;
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        #region variable
        string dynamicPasswordImage;
        string password;
        string passwordError;
        string confirmPassword;
        string confirmPasswordError;
        string dynamicConfirmPasswordImage;

        /// <summary>
        /// Only OnCancelClick uses this, and the view model never assigns it itself. If it is unset
        /// when cancel runs, the call throws and the catch there reports it to
        /// HandleException.GlobalError.
        /// </summary>
        internal INavigation Navigation;
        bool isPasswordVisible;
        bool isPasswordErrorVisible;
        bool isConfirmPasswordErrorVisible;

        bool isPasswordPatternPopUpVisible;

        bool isConfirmPasswordVisible;

        Command cmdForSavePassword;
        Command cmdForCancel;
        Command cmdForShowHidePassword;

        Command cmdForShowPasswordPattern;
        Command cmdForCancelPatternPopup;

        Command cmdForShowHideConfirmPassword;
        #endregion

        #region property
        public bool IsPasswordPatternPopUpVisible
        {
            get => isPasswordPatternPopUpVisible;
            set
            {
                isPasswordPatternPopUpVisible = value;
                OnPropertyChanged(nameof(IsPasswordPatternPopUpVisible));
            }
        }

        public string PasswordError
        {
            get => passwordError;
            set
            {
                passwordError = value;
                OnPropertyChanged(nameof(PasswordError));
            }
        }
        public string ConfirmPasswordError
        {
            get => confirmPasswordError;
            set
            {
                confirmPasswordError = value;
                OnPropertyChanged(nameof(ConfirmPasswordError));
            }
        }
        /// <summary>
        /// Only a non-empty value hides the password error. Clearing the field to empty leaves any
        /// shown error as it is.
        /// </summary>
        public string Password
        {
            get => password;
            set
            {
                password = value;
                if (password.Length > 0)
                {
                    IsPasswordErrorVisible = false;
                }
                OnPropertyChanged(nameof(Password));
            }
        }
        /// <summary>
        /// Same rule as Password: only a non-empty value hides the confirmation error.
        /// </summary>
        public string ConfirmPassword
        {
            get => confirmPassword;
            set
            {
                confirmPassword = value;
                if (confirmPassword.Length > 0)
                {
                    IsConfirmPasswordErrorVisible = false;
                }
                OnPropertyChanged(nameof(ConfirmPassword));
            }
        }
        public string DynamicPasswordImage
        {
            get => dynamicPasswordImage;
            set
            {
                dynamicPasswordImage = value;
                OnPropertyChanged(nameof(DynamicPasswordImage));
            }
        }

        public bool IsPasswordVisible
        {
            get => isPasswordVisible;
            set
            {
                isPasswordVisible = value;
                OnPropertyChanged(nameof(IsPasswordVisible));
            }
        }
        public bool IsPasswordErrorVisible
        {
            get => isPasswordErrorVisible;
            set
            {
                isPasswordErrorVisible = value;
                OnPropertyChanged(nameof(IsPasswordErrorVisible));
            }
        }
        public bool IsConfirmPasswordErrorVisible
        {
            get => isConfirmPasswordErrorVisible;
            set
            {
                isConfirmPasswordErrorVisible = value;
                OnPropertyChanged(nameof(IsConfirmPasswordErrorVisible));
            }
        }
        public string DynamicConfirmPasswordImage
        {
            get => dynamicConfirmPasswordImage;
            set
            {
                dynamicConfirmPasswordImage = value;
                OnPropertyChanged(nameof(DynamicConfirmPasswordImage));
            }
        }
        public bool IsConfirmPasswordVisible
        {
            get => isConfirmPasswordVisible;
            set
            {
                isConfirmPasswordVisible = value;
                OnPropertyChanged(nameof(IsConfirmPasswordVisible));
            }
        }
        #endregion

        #region command
        /// <summary>
        /// Each command is created on first read and cached with ??=, so every binding read returns
        /// the same instance.
        /// </summary>
        public Command CommandForSavePassword =>
            cmdForSavePassword ??= new Command(async () => await OnContinueClick().ConfigureAwait(true));
        public Command CommandForCancel =>
            cmdForCancel ??= new Command(() => OnCancelClick());
        public Command CommandForShowHidePassword =>
            cmdForShowHidePassword ??= new Command(async () => await OnShowHidePasswordClick().ConfigureAwait(true));
        public Command CommandForShowPasswordPattern =>
            cmdForShowPasswordPattern ??= new Command(() => OnHintClick());

        public Command CommandForCancelPasswordPatternPopUp =>
            cmdForCancelPatternPopup ??= new Command(() => OnPasswordPaternPopupCloseClick());

        public Command CommandForShowHideConfirmPassword =>
            cmdForShowHideConfirmPassword ??= new Command(async () => await OnShowHideConfirmPasswordClick().ConfigureAwait(true));
        #endregion

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure. That order is: empty
        /// password, pattern, empty confirmation, mismatch. Each failure sets one message and its
        /// visibility flag, so at most one new error appears per click.
        /// </summary>
        public async Task OnContinueClick()
        {
            try
            {
                // The guide flag is read up front and used only on the single-vehicle success
                // path. When the preference was never stored, it defaults to false.
                var IsGuide = Preferences.Get(InnovativeResource.InnovativeResource.IsGuideTour, false);
                Regex ContainsDiigit = new Regex("[0-9]+");
                Regex ContainsUpperCase = new Regex("[A-Z]+");
                // The pattern is not anchored, so it passes when any ten non-newline characters
                // occur in a row.
                Regex ValidatePasswordLength = new Regex(@".{10,15}");
                Regex ContainsLowerCase = new Regex("[a-z]+");
                // The hyphen at the end of the class is a literal. For example, "Abcdefgh1!" (10
                // characters) passes all five checks: digit 1, upper A, lowercase letters, length
                // 10, special character !.
                Regex ContainsSpecialCharacter = new Regex(@"[!@#$%^&*()_+=\[{\]};:<>|./?,-]");
                if (string.IsNullOrEmpty(Password))
                {
                    PasswordError = InnovativeResource.InnovativeResource.EnterPassword;
                    IsPasswordErrorVisible = true;
                    return;
                }
                // A password must pass all five patterns; failing any one shows the same
                // PasswordPattern message.
                if (!ContainsDiigit.IsMatch(Password) || !ContainsUpperCase.IsMatch(Password) || !ValidatePasswordLength.IsMatch(Password) || !ContainsLowerCase.IsMatch(Password) || !ContainsSpecialCharacter.IsMatch(Password))
                {
                    PasswordError = InnovativeResource.InnovativeResource.PasswordPattern;
                    IsPasswordErrorVisible = true;
                    return;
                }
                if (string.IsNullOrEmpty(ConfirmPassword))
                {
                    ConfirmPasswordError = InnovativeResource.InnovativeResource.EnterConfirmPassword;
                    IsConfirmPasswordErrorVisible = true;
                    return;
                }
                // The comparison is exact and ordinal, so a difference in case counts as a
                // mismatch.
                if (Password != ConfirmPassword)
                {
                    ConfirmPasswordError = InnovativeResource.InnovativeResource.PasswordMismatchError;
                    IsConfirmPasswordErrorVisible = true;
                    return;
                }
                // From here on, every exit resets IsBusy: offline, success, failure, or exception.
                IsBusy = true;
                using (var postData = new MultipartFormDataContent())
                {
                    StringContent passwordContent = new StringContent(Password);
                    StringContent confirmPasswordContent = new StringContent(ConfirmPassword);
                    // The form field names come from resource values, not literals.
                    postData.Add(passwordContent, InnovativeResource.InnovativeResource.Password);
                    postData.Add(confirmPasswordContent, InnovativeResource.InnovativeResource.PasswordConfirmation);

                    // Connectivity is checked after the form is built. The offline return still
                    // leaves the using block, so postData is disposed.
                    if (Connectivity.NetworkAccess is NetworkAccess.Internet)
                    {
                        await UpdatePasswordService.PutUpdatePassword(postData).ConfigureAwait(true);
                    }
                    else
                    {
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.InternetConnetionHeader, InnovativeResource.InnovativeResource.InternetConnectionMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                        return;
                    }
                    passwordContent.Dispose();
                    confirmPasswordContent.Dispose();
                }
                // The outcome is read from the shared Helper.IsStatusCode, not from the awaited
                // call's return value.
                if (Helper.IsStatusCode)
                {
                    IsBusy = false;
                    // The new password is stored before the fields are cleared, because clearing
                    // them discards the only copy held here.
                    await SecureStorage.SetAsync(InnovativeResource.InnovativeResource.NewBasicAuthPassword, Password).ConfigureAwait(true);
                    // Setting the fields to empty skips the error-flag branch in their setters,
                    // since the length is 0.
                    Password = string.Empty;
                    ConfirmPassword = string.Empty;
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.AfterUpdatePasswordMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);

                    // Routing order: unfinished setup goes to FirstTimeSetupPage. A dealership
                    // account, or more than one vehicle, goes to ToggleVehicle. Otherwise the
                    // first vehicle becomes current and MasterContainerPage is shown.
                    if (!ConstantsFiels.GetCongigurationList.User.HasCompletedSetup)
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
                        // If the vehicle list is empty, this index throws and the catch below
                        // handles it.
                        ConstantsFiels.Currentvehicle = ConstantsFiels.GetCongigurationList.Vehicles[0];
                        Application.Current.MainPage = new MasterContainerPage();
                        if (IsGuide == false)
                        {
                            // The welcome guide popup is pushed only after the main page has been
                            // replaced.
                            await PopupNavigation.Instance.PushAsync(new GuidePageWelcome()).ConfigureAwait(true);
                        }
                    }
                }
                else
                {
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, Helper.ErrorMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
                // The flag is cleared only when the request ran. The validation and offline
                // returns leave it unchanged.
                Helper.IsStatusCode = false;
            }
            catch (Exception ex)
            {
                // This path resets IsBusy but not Helper.IsStatusCode.
                HandleException.GlobalError(ex);
                IsBusy = false;
            }
        }

        /// <summary>
        /// The method is async void, so the caller cannot observe its exceptions. They are caught
        /// here instead. It closes the current modal, then opens LoginPage as a new modal.
        /// </summary>
        public async void OnCancelClick()
        {
            try
            {
                await Navigation.PopModalAsync().ConfigureAwait(true);
                await Navigation.PushModalAsync(new LoginPage()).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        /// <summary>
        /// Flips between visible=true with the closed-eye image and visible=false with the open-eye
        /// image. It returns an already-completed task so the command's await finishes at once.
        /// </summary>
        public Task OnShowHidePasswordClick()
        {

            try
            {
                if (IsPasswordVisible)
                {
                    IsPasswordVisible = false;
                    DynamicPasswordImage = InnovativeResource.InnovativeResource.OpenEyeImage;
                    return Task.FromResult<object>(null);
                }
                else
                {
                    IsPasswordVisible = true;
                    DynamicPasswordImage = InnovativeResource.InnovativeResource.CloseEyeImage;
                    return Task.FromResult<object>(null);
                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
                return Task.FromResult<object>(null);
            }
        }

        /// <summary>
        /// Shows the password-pattern popup by raising its bound flag.
        /// OnPasswordPaternPopupCloseClick clears the same flag.
        /// </summary>
        public void OnHintClick()
        {
            try
            {
                IsPasswordPatternPopUpVisible = true;
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        public void OnPasswordPaternPopupCloseClick()
        {
            try
            {
                IsPasswordPatternPopUpVisible = false;
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Same toggle as OnShowHidePasswordClick, applied to the confirmation field's flag and
        /// image.
        /// </summary>
        public Task OnShowHideConfirmPasswordClick()
        {
            try
            {
                if (IsConfirmPasswordVisible)
                {
                    IsConfirmPasswordVisible = false;
                    DynamicConfirmPasswordImage = InnovativeResource.InnovativeResource.OpenEyeImage;
                    return Task.FromResult<object>(null);
                }
                else
                {
                    IsConfirmPasswordVisible = true;
                    DynamicConfirmPasswordImage = InnovativeResource.InnovativeResource.CloseEyeImage;
                    return Task.FromResult<object>(null);
                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
                return Task.FromResult<object>(null);
            }
        }
    }
}
