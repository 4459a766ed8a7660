/*
 * The constructor creates the register and cancel commands once. OnRegisterClick builds its
 * regular expressions on every call and checks the five fields in order; on the first failure it
 * writes that field's error text and makes its label visible. Valid input goes out as a five-part
 * multipart form through UserRegistrationService, and the result is then read from the static
 * Helper.IsStatusCode and Helper.ErrorMessage. IsBusy covers only the network call. Each field
 * ties three properties together: its value, its error text and its error visibility.
 */
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TorsaNor.Services;
using TorsaNor.Utilities;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorsaNor.ViewModels
{
    /// <summary>
    /// View model for the registration popup opened from the login page: checks the five fields,
    /// posts them as multipart form data and reports the outcome from Helper.IsStatusCode.
    /// </summary>
    public class UserRegistrationViewModel : BaseViewModel
    {
        #region Fields
        /// <summary>
        /// Entry values bound to the five fields. They are null until the user types, which the
        /// validation checks treat the same as empty.
        /// </summary>
        string name;
        string email;
        string phone;
        string password;
        string activationCode;
        /// <summary>
        /// Error texts, each written by OnRegisterClick just before it shows the matching label.
        /// </summary>
        string nameError;
        string emailError;
        string phoneError;
        string passwordError;
        string activationCodeError;
        /// <summary>
        /// All start false, so no error label shows until a register attempt fails.
        /// </summary>
        bool isNameErrorVisible;
        bool isEmailErrorVisible;
        bool isPhoneErrorVisible;
        bool isPasswordErrorVisible;
        bool isActivationCodeErrorVisible;
        #endregion

        #region Constructor
        public UserRegistrationViewModel()
        {
            // Both handlers catch their own exceptions, so nothing escapes these async lambdas.
            CommandForRegister = new Command(async () => await OnRegisterClick().ConfigureAwait(true));
            CommandForCancel = new Command(async () => await OnCancelClick().ConfigureAwait(true));
        }
        #endregion

        #region Properties
        // Typing into a field hides its error, as on the login page.
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                if (!string.IsNullOrEmpty(name)) { IsNameErrorVisible = false; }
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Email
        {
            get { return email; }
            set
            {
                email = value;
                if (!string.IsNullOrEmpty(email)) { IsEmailErrorVisible = false; }
                OnPropertyChanged(nameof(Email));
            }
        }

        public string Phone
        {
            get { return phone; }
            set
            {
                phone = value;
                if (!string.IsNullOrEmpty(phone)) { IsPhoneErrorVisible = false; }
                OnPropertyChanged(nameof(Phone));
            }
        }

        /// <summary>
        /// Stored as typed; the rules applied to it live only in OnRegisterClick.
        /// </summary>
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                if (!string.IsNullOrEmpty(password)) { IsPasswordErrorVisible = false; }
                OnPropertyChanged(nameof(Password));
            }
        }

        /// <summary>
        /// Only required to be non-empty; no format rule is applied to it in this class.
        /// </summary>
        public string ActivationCode
        {
            get { return activationCode; }
            set
            {
                activationCode = value;
                if (!string.IsNullOrEmpty(activationCode)) { IsActivationCodeErrorVisible = false; }
                OnPropertyChanged(nameof(ActivationCode));
            }
        }

        /// <summary>
        /// Only ever given EnterName, by OnRegisterClick.
        /// </summary>
        public string NameError
        {
            get { return nameError; }
            set
            {
                nameError = value;
                OnPropertyChanged(nameof(NameError));
            }
        }

        /// <summary>
        /// Gets one of two messages: EnterEmailRegistration when the field is empty, InvalidEmailId
        /// when the pattern fails.
        /// </summary>
        public string EmailError
        {
            get { return emailError; }
            set
            {
                emailError = value;
                OnPropertyChanged(nameof(EmailError));
            }
        }

        public string PhoneError
        {
            get { return phoneError; }
            set
            {
                phoneError = value;
                OnPropertyChanged(nameof(PhoneError));
            }
        }

        /// <summary>
        /// Gets EnterPassword when the field is empty, otherwise PasswordPattern for any of the
        /// five rules; the message does not say which rule failed.
        /// </summary>
        public string PasswordError
        {
            get { return passwordError; }
            set
            {
                passwordError = value;
                OnPropertyChanged(nameof(PasswordError));
            }
        }

        public string ActivationCodeError
        {
            get { return activationCodeError; }
            set
            {
                activationCodeError = value;
                OnPropertyChanged(nameof(ActivationCodeError));
            }
        }

        /// <summary>
        /// Set true only by OnRegisterClick, and set false by the Name setter once text is entered.
        /// </summary>
        public bool IsNameErrorVisible
        {
            get { return isNameErrorVisible; }
            set
            {
                isNameErrorVisible = value;
                OnPropertyChanged(nameof(IsNameErrorVisible));
            }
        }

        public bool IsEmailErrorVisible
        {
            get { return isEmailErrorVisible; }
            set
            {
                isEmailErrorVisible = value;
                OnPropertyChanged(nameof(IsEmailErrorVisible));
            }
        }

        public bool IsPhoneErrorVisible
        {
            get { return isPhoneErrorVisible; }
            set
            {
                isPhoneErrorVisible = value;
                OnPropertyChanged(nameof(IsPhoneErrorVisible));
            }
        }

        public bool IsPasswordErrorVisible
        {
            get { return isPasswordErrorVisible; }
            set
            {
                isPasswordErrorVisible = value;
                OnPropertyChanged(nameof(IsPasswordErrorVisible));
            }
        }

        /// <summary>
        /// Cleared by the ActivationCode setter as soon as it holds text.
        /// </summary>
        public bool IsActivationCodeErrorVisible
        {
            get { return isActivationCodeErrorVisible; }
            set
            {
                isActivationCodeErrorVisible = value;
                OnPropertyChanged(nameof(IsActivationCodeErrorVisible));
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Get-only and assigned once in the constructor, so bindings always see the same instance.
        /// </summary>
        public Command CommandForRegister { get; }

        public Command CommandForCancel { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Checks the fields top to bottom, stopping at the first one that fails, then posts the
        /// registration.
        /// </summary>
        public async Task OnRegisterClick()
        {
            try
            {
                // The e-mail pattern and the password rules are the ones forgot password and the
                // password reset use, so all three screens accept the same values.
                Regex validateEmailRegex = new Regex("^([\\w-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([\\w-]+\\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\\]?)$");
                Regex validatePhoneRegex = new Regex("^[0-9]{10}$");
                // All five password rules must hold. For example, Abcdefgh1! has ten characters,
                // an upper-case letter, lower-case letters, a digit and a sign, so it passes;
                // abcdefgh1! fails for lack of an upper-case letter.
                Regex ContainsDigit = new Regex("[0-9]+");
                Regex ContainsUpperCase = new Regex("[A-Z]+");
                Regex ValidatePasswordLength = new Regex(@".{10,15}");
                Regex ContainsLowerCase = new Regex("[a-z]+");
                // A space or a tilde does not count as a special character; only the listed
                // punctuation does.
                Regex ContainsSpecialCharacter = new Regex(@"[!@#$%^&*()_+=\[{\]};:<>|./?,-]");
                // Each failed check returns at once, so one attempt shows at most one new error.
                if (string.IsNullOrEmpty(Name))
                {
                    NameError = InnovativeResource.InnovativeResource.EnterName;
                    IsNameErrorVisible = true;
                    return;
                }
                if (string.IsNullOrEmpty(Email))
                {
                    EmailError = InnovativeResource.InnovativeResource.EnterEmailRegistration;
                    IsEmailErrorVisible = true;
                    return;
                }
                if (!validateEmailRegex.IsMatch(Email))
                {
                    EmailError = InnovativeResource.InnovativeResource.InvalidEmailId;
                    IsEmailErrorVisible = true;
                    return;
                }
                // One message covers both an empty and a wrong-length number.
                if (string.IsNullOrEmpty(Phone) || !validatePhoneRegex.IsMatch(Phone))
                {
                    PhoneError = InnovativeResource.InnovativeResource.EnterPhone;
                    IsPhoneErrorVisible = true;
                    return;
                }
                // Empty passwords get their own message, and this check also keeps null away from
                // IsMatch, which throws on null.
                if (string.IsNullOrEmpty(Password))
                {
                    PasswordError = InnovativeResource.InnovativeResource.EnterPassword;
                    IsPasswordErrorVisible = true;
                    return;
                }
                // The condition short-circuits on the first missing rule, so the later regexes are
                // not run.
                if (!ContainsDigit.IsMatch(Password) || !ContainsUpperCase.IsMatch(Password) || !ValidatePasswordLength.IsMatch(Password) || !ContainsLowerCase.IsMatch(Password) || !ContainsSpecialCharacter.IsMatch(Password))
                {
                    PasswordError = InnovativeResource.InnovativeResource.PasswordPattern;
                    IsPasswordErrorVisible = true;
                    return;
                }
                // The last field is only required to be present; its content is not checked here.
                if (string.IsNullOrEmpty(ActivationCode))
                {
                    ActivationCodeError = InnovativeResource.InnovativeResource.EnterActivationCodeRegistration;
                    IsActivationCodeErrorVisible = true;
                    return;
                }

                // When offline, only the alert is shown and IsBusy is not touched.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // Set before the form is built, so the busy state covers the whole request.
                    IsBusy = true;
                    // Disposing the form disposes the parts added to it.
                    using (var postData = new MultipartFormDataContent())
                    {
                        // Validation above ensures none of these values is null or empty, so each
                        // StringContent gets text.
                        postData.Add(new StringContent(Name), InnovativeResource.InnovativeResource.RegisterNameKey);
                        postData.Add(new StringContent(Email), InnovativeResource.InnovativeResource.RegisterEmailKey);
                        postData.Add(new StringContent(Phone), InnovativeResource.InnovativeResource.RegisterPhoneKey);
                        postData.Add(new StringContent(Password), InnovativeResource.InnovativeResource.RegisterPasswordKey);
                        postData.Add(new StringContent(ActivationCode), InnovativeResource.InnovativeResource.RegisterActivationCodeKey);
                        // The returned user is not needed: the new account signs in on the login
                        // page like any other.
                        await UserRegistrationService.PostUserRegistrationAsync(postData).ConfigureAwait(true);
                    }
                    // Cleared before either outcome alert appears, on both the success and the
                    // failure path.
                    IsBusy = false;

                    // The outcome is the shared flag set by the post above, so it is read before
                    // anything else makes a request.
                    if (Helper.IsStatusCode)
                    {
                        await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.AfterRegistrationMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                        // Closing the popup leaves the login page underneath.
                        await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(true);
                    }
                    else
                    {
                        // On failure the popup stays open with every field still filled, so the
                        // user can correct it and resend.
                        await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, Helper.ErrorMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                    }
                }
                else
                {
                    // Validation has already passed at this point, so the user can retry once
                    // connected without re-entering anything.
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.InternetConnetionHeader, InnovativeResource.InnovativeResource.InternetConnectionMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                // Any exception from validation, the request or the alerts lands here and is only
                // logged.
                HandleException.GlobalError(ex);
                // Reset because the exception may have come after IsBusy was set.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Closes the popup without registering.
        /// </summary>
        public static async Task OnCancelClick()
        {
            try
            {
                // Nothing is validated or sent before the popup closes.
                await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        #endregion
    }
}
