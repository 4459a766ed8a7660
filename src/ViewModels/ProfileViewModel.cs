/*
 * Backs a profile screen whose bindable properties each raise OnPropertyChanged when set. They
 * hold the user's name, e-mail, phone, verification codes, password entries and twenty-four alert
 * switches. The constructor starts a configuration fetch and copies values from the shared
 * ConstantsFiels.GetCongigurationList into these properties. Saving checks the inputs in a fixed
 * order, packs every field into a multipart form, sends it through UpdateUserInformationService
 * and then refreshes the shared configuration. The password flow checks strength and match, sends
 * both entries through UpdatePasswordService and keeps the new password in SecureStorage. After
 * each await, every handler reads the outcome from Helper.IsStatusCode and Helper.ErrorMessage.
 */
using TorsaNor.InnovativeResource;
using TorsaNor.Services;
using TorsaNor.Utilities;
using Rg.Plugins.Popup.Services;
using System;
using System.Globalization;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorsaNor.ViewModels
{
    /// <summary>
    /// Every setter stores its backing field before raising the change event, so a bound view sees
    /// the new value. The error flags are turned on only by the checks in OnSaveProfileClick and
    /// OnUpdateClick, and the input setters only ever turn them off.
    /// </summary>
    public class ProfileViewModel : BaseViewModel
    {
        #region Public Property
        /// <summary>
        /// The constructor sets this to the opposite of User.IsPhoneVerified, so the verify control
        /// shows only for an unverified phone. The event name is a literal string and must be
        /// changed by hand if the property is renamed.
        /// </summary>
        public bool IsPhoneVerifyVisible
        {
            get => isPhoneVerifyVisible;
            set
            {
                isPhoneVerifyVisible = value;
                OnPropertyChanged("IsPhoneVerifyVisible");
            }
        }
        /// <summary>
        /// Set by the constructor to the opposite of User.IsEmailVerified. Like
        /// IsPhoneVerifyVisible, it raises its change event with a literal name, not nameof.
        /// </summary>
        public bool IsEmailVerifyVisible
        {
            get => isEmailVerifyVisible;
            set
            {
                isEmailVerifyVisible = value;
                OnPropertyChanged("IsEmailVerifyVisible");
            }
        }

        /// <summary>
        /// Typing any character hides the name error raised on save. An empty string leaves the
        /// flag as it is, so the message can only come back through the next save attempt.
        /// </summary>
        public string Name
        {
            get => name;

            set
            {
                name = value;
                if (name.Length > 0)
                {
                    IsNameErrorVisible = false;
                }
                OnPropertyChanged(nameof(Name));
            }

        }
        /// <summary>
        /// A non-empty value hides the e-mail error even when the address is malformed, because the
        /// format check against the regex runs only in OnSaveProfileClick.
        /// </summary>
        public string Email
        {
            get => email;

            set
            {
                email = value;
                if (email.Length > 0)
                {
                    IsEmailErrorVisible = false;
                }
                OnPropertyChanged(nameof(Email));

            }

        }
        /// <summary>
        /// On save this code joins the form only when it is not null. An empty string still counts
        /// as not null and is sent as an empty field.
        /// </summary>
        public string EmailVerificationCode
        {
            get => emailVerificationCode;

            set
            {

                emailVerificationCode = value;
                if (emailVerificationCode.Length > 0)
                {
                    IsEmailVerificationCodeErrorVisible = false;
                }
                OnPropertyChanged(nameof(EmailVerificationCode));

            }

        }
        /// <summary>
        /// The save check reads the backing field phone directly. Lengths 1 to 9 are refused unless
        /// the value equals DefaultValue, while empty values and values of 10 or more characters
        /// pass.
        /// </summary>
        public string Phone
        {
            get => phone;

            set
            {
                phone = value;
                if (phone.Length > 0)
                {
                    IsPhoneErrorVisible = false;
                }
                OnPropertyChanged(nameof(Phone));

            }

        }
        /// <summary>
        /// Nullable so that an empty entry can be held. In C#, null &gt; 0 is false, so null, 0 or
        /// a negative value leave the error flag unchanged; only a positive code such as 1234
        /// clears it.
        /// </summary>
        public int? MobilePhoneVerificationCode
        {
            get => mobilePhoneVerificationCode;

            set
            {
                mobilePhoneVerificationCode = value;
                if (mobilePhoneVerificationCode > 0)
                {
                    IsMobilePhoneVerificationCodeErrorVisible = false;
                }
                OnPropertyChanged(nameof(MobilePhoneVerificationCode));

            }

        }
        /// <summary>
        /// On save this goes through the same 1-to-9-character length rule as the phone, but with
        /// its own message, ProfileInvalidPhone, and its own visibility flag.
        /// </summary>
        public string EmergencyContact
        {
            get => emergencyContact;

            set
            {
                emergencyContact = value;
                if (emergencyContact.Length > 0)
                {
                    IsEmergencyContactErrorVisible = false;
                }
                OnPropertyChanged(nameof(EmergencyContact));

            }

        }

        /// <summary>
        /// Holds the resource text that validation chooses. Setting it alone shows nothing, so the
        /// save code always assigns the message together with IsNameErrorVisible.
        /// </summary>
        public string NameError
        {
            get => nameError;
            set
            {
                nameError = value;
                OnPropertyChanged(nameof(NameError));

            }
        }
        /// <summary>
        /// Validation gives this one of two texts: EnterEmailRegistration when the field is empty,
        /// or InvalidEmailId when the address fails the regex.
        /// </summary>
        public string EmailError
        {
            get => emailError;
            set
            {
                emailError = value;
                OnPropertyChanged(nameof(EmailError));

            }
        }
        public string EmailVerificationCodeError
        {
            get => emailVerificationCodeError;
            set
            {
                emailVerificationCodeError = value;
                OnPropertyChanged(nameof(EmailVerificationCodeError));

            }
        }
        /// <summary>
        /// Receives EnterPhone when the phone fails the length rule on save.
        /// </summary>
        public string PhoneError
        {
            get => phoneError;
            set
            {
                phoneError = value;
                OnPropertyChanged(nameof(PhoneError));

            }
        }
        public string MobilePhoneVerificationCodeError
        {
            get => mobilePhoneVerificationCodeError;
            set
            {
                mobilePhoneVerificationCodeError = value;
                OnPropertyChanged(nameof(MobilePhoneVerificationCodeError));

            }
        }

        /// <summary>
        /// Only a failed name check turns this on. The Name setter turns it off again once text is
        /// entered.
        /// </summary>
        public bool IsNameErrorVisible
        {
            get => isNameErrorVisible;
            set
            {
                isNameErrorVisible = value;
                OnPropertyChanged(nameof(IsNameErrorVisible));

            }
        }
        /// <summary>
        /// Shown for both the empty-address and the malformed-address failure. EmailError tells the
        /// two apart.
        /// </summary>
        public bool IsEmailErrorVisible
        {
            get => isEmailErrorVisible;
            set
            {
                isEmailErrorVisible = value;
                OnPropertyChanged(nameof(IsEmailErrorVisible));

            }
        }
        /// <summary>
        /// Turned on by the phone length rule and off again by any non-empty Phone value, even one
        /// that is still too short.
        /// </summary>
        public bool IsPhoneErrorVisible
        {
            get => isPhoneErrorVisible;
            set
            {
                isPhoneErrorVisible = value;
                OnPropertyChanged(nameof(IsPhoneErrorVisible));

            }
        }
        public bool IsEmailVerificationCodeErrorVisible
        {
            get => isEmailVerificationCodeErrorVisible;
            set
            {
                isEmailVerificationCodeErrorVisible = value;
                OnPropertyChanged(nameof(IsEmailVerificationCodeErrorVisible));

            }
        }
        public bool IsMobilePhoneVerificationCodeErrorVisible
        {
            get => isMobilePhoneVerificationCodeErrorVisible;
            set
            {
                isMobilePhoneVerificationCodeErrorVisible = value;
                OnPropertyChanged(nameof(IsMobilePhoneVerificationCodeErrorVisible));

            }
        }
        public string EmergencyContactError
        {
            get => emergencyContactError;
            set
            {
                emergencyContactError = value;
                OnPropertyChanged(nameof(EmergencyContactError));

            }
        }

        /// <summary>
        /// Set when the emergency contact has 1 to 9 characters and is not DefaultValue. The
        /// EmergencyContact setter clears it once text is entered.
        /// </summary>
        public bool IsEmergencyContactErrorVisible
        {
            get => isEmergencyContactErrorVisible;
            set
            {
                isEmergencyContactErrorVisible = value;
                OnPropertyChanged(nameof(IsEmergencyContactErrorVisible));

            }
        }

        /// <summary>
        /// OnUpdatePasswordClick opens this panel and OnCancelClick closes it. A successful
        /// password update leaves it unchanged, so the panel stays open with its fields cleared.
        /// </summary>
        public bool IsUpdatePasswordPopUpVisible
        {
            get => isUpdatePasswordPopUpVisible;
            set
            {
                isUpdatePasswordPopUpVisible = value;
                OnPropertyChanged(nameof(IsUpdatePasswordPopUpVisible));

            }
        }
        /// <summary>
        /// Feeds OnUpdateClick. After a successful update it is reset to string.Empty, which runs
        /// this setter with length 0 and so leaves the error flag as it was.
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
        /// Checked only for presence and for an exact, case-sensitive match with Password. The
        /// strength rules are never applied to it directly.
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

        /// <summary>
        /// Covers both password failures, the empty entry and the strength rules. PasswordError
        /// holds whichever message applies.
        /// </summary>
        public bool IsPasswordErrorVisible
        {
            get => isPasswordErrorVisible;
            set
            {
                isPasswordErrorVisible = value;
                OnPropertyChanged(nameof(IsPasswordErrorVisible));

            }
        }
        /// <summary>
        /// Turned on when the confirmation is empty or differs from Password, and off by any
        /// non-empty ConfirmPassword value.
        /// </summary>
        public bool IsConfirmPasswordErrorVisible
        {
            get => isConfirmPasswordErrorVisible;
            set
            {
                isConfirmPasswordErrorVisible = value;
                OnPropertyChanged(nameof(IsConfirmPasswordErrorVisible));

            }
        }

        /// <summary>
        /// Always paired with IsPasswordVisible: CloseEyeImage while the flag is true and
        /// OpenEyeImage while it is false. The constructor and OnShowHidePasswordClick both keep
        /// that pairing.
        /// </summary>
        public string DynamicPasswordImage
        {
            get => dynamicPasswordImage;
            set
            {
                dynamicPasswordImage = value;
                OnPropertyChanged(nameof(DynamicPasswordImage));

            }
        }
        /// <summary>
        /// Starts true in the constructor. Each run of CommandForShowHidePassword flips it and
        /// swaps DynamicPasswordImage with it.
        /// </summary>
        public bool IsPasswordVisible
        {
            get => isPasswordVisible;
            set
            {
                isPasswordVisible = value;
                OnPropertyChanged(nameof(IsPasswordVisible));

            }
        }
        /// <summary>
        /// Holds EnterPassword or PasswordPattern, depending on which check in OnUpdateClick failed
        /// first.
        /// </summary>
        public string PasswordError
        {
            get => passwordError;
            set
            {
                passwordError = value;
                OnPropertyChanged(nameof(PasswordError));

            }
        }

        /// <summary>
        /// Holds EnterConfirmPassword for an empty confirmation and PasswordMismatchError when the
        /// two entries differ.
        /// </summary>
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
        /// Follows the same pairing as DynamicPasswordImage, but is tied to
        /// IsConfirmPasswordVisible and toggled by OnShowHideConfirmPasswordClick.
        /// </summary>
        public string DynamicConfirmPasswordImage
        {
            get
            {
                return dynamicConfirmPasswordImage;
            }
            set
            {
                dynamicConfirmPasswordImage = value;
                OnPropertyChanged(nameof(DynamicConfirmPasswordImage));

            }
        }
        /// <summary>
        /// Starts true in the constructor and is flipped only by OnShowHideConfirmPasswordClick.
        /// </summary>
        public bool IsConfirmPasswordVisible
        {
            get => isConfirmPasswordVisible;
            set
            {
                isConfirmPasswordVisible = value;
                OnPropertyChanged(nameof(IsConfirmPasswordVisible));
            }
        }
        /// <summary>
        /// First of twenty-four switches: eight alert types, each with an e-mail, SMS and push
        /// channel. Each switch is loaded from the matching User field in the constructor and
        /// posted as True or False text on save.
        /// </summary>
        public bool IsEmailVehicleMovementStarted
        {
            get
            {
                return isEmailVehicleMovementStarted;
            }
            set
            {
                isEmailVehicleMovementStarted = value;
                OnPropertyChanged(nameof(IsEmailVehicleMovementStarted));

            }
        }
        public bool IsSmsVehicleMovementStarted
        {
            get
            {
                return isSmsVehicleMovementStarted;
            }
            set
            {
                isSmsVehicleMovementStarted = value;
                OnPropertyChanged(nameof(IsSmsVehicleMovementStarted));

            }
        }
        public bool IsPushVehicleMovementStarted
        {
            get
            {
                return isPushVehicleMovementStarted;
            }
            set
            {
                isPushVehicleMovementStarted = value;
                OnPropertyChanged(nameof(IsPushVehicleMovementStarted));

            }
        }

        /// <summary>
        /// The Stopped switches load from the User fields named MovementEnded and are posted under
        /// the MovementEnded keys, so searches for Stopped will not find the server side.
        /// </summary>
        public bool IsEmailVehicleMovementStopped
        {
            get
            {
                return isEmailVehicleMovementStopped;
            }
            set
            {
                isEmailVehicleMovementStopped = value;
                OnPropertyChanged(nameof(IsEmailVehicleMovementStopped));

            }
        }
        public bool IsSmsVehicleMovementStopped
        {
            get
            {
                return isSmsVehicleMovementStopped;
            }
            set
            {
                isSmsVehicleMovementStopped = value;
                OnPropertyChanged(nameof(IsSmsVehicleMovementStopped));

            }
        }
        public bool IsPushVehicleMovementStopped
        {
            get
            {
                return isPushVehicleMovementStopped;
            }
            set
            {
                isPushVehicleMovementStopped = value;
                OnPropertyChanged(nameof(IsPushVehicleMovementStopped));

            }
        }

        /// <summary>
        /// On save, the e-mail and push battery switches are posted under keys that begin with
        /// UUUserVehicle, while the SMS switch uses a key that begins with UUVehicle.
        /// </summary>
        public bool IsEmailVehicleBatteryLow
        {
            get
            {
                return isEmailVehicleBatteryLow;
            }
            set
            {
                isEmailVehicleBatteryLow = value;
                OnPropertyChanged(nameof(IsEmailVehicleBatteryLow));

            }
        }
        public bool IsSmsVehicleBatteryLow
        {
            get
            {
                return isSmsVehicleBatteryLow;
            }
            set
            {
                isSmsVehicleBatteryLow = value;
                OnPropertyChanged(nameof(IsSmsVehicleBatteryLow));

            }
        }
        public bool IsPushVehicleBatteryLow
        {
            get
            {
                return isPushVehicleBatteryLow;
            }
            set
            {
                isPushVehicleBatteryLow = value;
                OnPropertyChanged(nameof(IsPushVehicleBatteryLow));

            }
        }

        /// <summary>
        /// Loaded from User.VehicleGeofenceEnteredPermanentByEmail and posted under
        /// UUVehicleGeofenceEnteredPermanentByEmailKey. The server-side names carry Permanent even
        /// though this property name does not.
        /// </summary>
        public bool IsEmailVehicleGeofenceEntered
        {
            get
            {
                return isEmailVehicleGeofenceEntered;
            }
            set
            {
                isEmailVehicleGeofenceEntered = value;
                OnPropertyChanged(nameof(IsEmailVehicleGeofenceEntered));

            }
        }
        public bool IsSmsVehicleGeofenceEntered
        {
            get
            {
                return isSmsVehicleGeofenceEntered;
            }
            set
            {
                isSmsVehicleGeofenceEntered = value;
                OnPropertyChanged(nameof(IsSmsVehicleGeofenceEntered));

            }
        }
        public bool IsPushVehicleGeofenceEntered
        {
            get
            {
                return isPushVehicleGeofenceEntered;
            }
            set
            {
                isPushVehicleGeofenceEntered = value;
                OnPropertyChanged(nameof(IsPushVehicleGeofenceEntered));

            }
        }

        public bool IsEmailVehicleGeofenceExitedPermanent
        {
            get
            {
                return isEmailVehicleGeofenceExitedPermanent;
            }
            set
            {
                isEmailVehicleGeofenceExitedPermanent = value;
                OnPropertyChanged(nameof(IsEmailVehicleGeofenceExitedPermanent));

            }
        }
        /// <summary>
        /// This exact name is used by the constructor and by the save code, and any view binding
        /// must match it character for character.
        /// </summary>
        public bool IsSmslVehicleGeofenceExitedPermanent
        {
            get
            {
                return isSmslVehicleGeofenceExitedPermanent;
            }
            set
            {
                isSmslVehicleGeofenceExitedPermanent = value;
                OnPropertyChanged(nameof(IsSmslVehicleGeofenceExitedPermanent));

            }
        }
        public bool IsPushVehicleGeofenceExitedPermanent
        {
            get
            {
                return isPushVehicleGeofenceExitedPermanent;
            }
            set
            {
                isPushVehicleGeofenceExitedPermanent = value;
                OnPropertyChanged(nameof(IsPushVehicleGeofenceExitedPermanent));

            }
        }

        /// <summary>
        /// The Temporary switches pair with the User fields and form keys spelled ExitedTemp, not
        /// ExitedTemporary.
        /// </summary>
        public bool IsEmailVehicleGeofenceExitedTemporary
        {
            get
            {
                return isEmailVehicleGeofenceExitedTemporary;
            }
            set
            {
                isEmailVehicleGeofenceExitedTemporary = value;
                OnPropertyChanged(nameof(IsEmailVehicleGeofenceExitedTemporary));

            }
        }
        public bool IsSmsVehicleGeofenceExitedTemporary
        {
            get
            {
                return isSmsVehicleGeofenceExitedTemporary;
            }
            set
            {
                isSmsVehicleGeofenceExitedTemporary = value;
                OnPropertyChanged(nameof(IsSmsVehicleGeofenceExitedTemporary));

            }
        }
        public bool IsPushVehicleGeofenceExitedTemporary
        {
            get
            {
                return isPushVehicleGeofenceExitedTemporary;
            }
            set
            {
                isPushVehicleGeofenceExitedTemporary = value;
                OnPropertyChanged(nameof(IsPushVehicleGeofenceExitedTemporary));

            }
        }

        public bool IsEmailVehicleGlassbreak
        {
            get
            {
                return isEmailVehicleGlassbreak;
            }
            set
            {
                isEmailVehicleGlassbreak = value;
                OnPropertyChanged(nameof(IsEmailVehicleGlassbreak));

            }
        }
        public bool IsSmsVehicleGlassbreak
        {
            get
            {
                return isSmsVehicleGlassbreak;
            }
            set
            {
                isSmsVehicleGlassbreak = value;
                OnPropertyChanged(nameof(IsSmsVehicleGlassbreak));

            }
        }
        public bool IsPushVehicleGlassbreak
        {
            get
            {
                return isPushVehicleGlassbreak;
            }
            set
            {
                isPushVehicleGlassbreak = value;
                OnPropertyChanged(nameof(IsPushVehicleGlassbreak));

            }
        }

        public bool IsEmailVehicleSpeeding
        {
            get
            {
                return isEmailVehicleSpeeding;
            }
            set
            {
                isEmailVehicleSpeeding = value;
                OnPropertyChanged(nameof(IsEmailVehicleSpeeding));

            }
        }
        public bool IsSmsVehicleSpeeding
        {
            get
            {
                return isSmsVehicleSpeeding;
            }
            set
            {
                isSmsVehicleSpeeding = value;
                OnPropertyChanged(nameof(IsSmsVehicleSpeeding));

            }
        }
        public bool IsPushVehicleSpeeding
        {
            get
            {
                return isPushVehicleSpeeding;
            }
            set
            {
                isPushVehicleSpeeding = value;
                OnPropertyChanged(nameof(IsPushVehicleSpeeding));

            }
        }

        //Design commands
        public ICommand CommandForSaveProfile => cmdForSaveProfile ??= new Command(async () => await OnSaveProfileClick().ConfigureAwait(true));//Update user information

        /// <summary>
        /// Pops the top Rg.Plugins popup with animation. Any exception goes to
        /// HandleException.GlobalError instead of leaving the command. The static
        /// OnCancelPopUpClick does the same thing.
        /// </summary>
        public Command CommandForCancel => cmdForCancel ??= new Command(async () =>
                    {
                        try
                        {
                            await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(true);
                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                        }
                    });//Cancle update user information popup


        //For email verification
        public Command CommandForEmailVerification => cmdForEamilVer ??= new Command(async () => await OnEmailVerificationClick().ConfigureAwait(true));

        //For phone verification
        public ICommand CommandForPhoneVerification => cmdForPhoneVer ??= new Command(async () => await OnPhoneVerificationClick().ConfigureAwait(true));

        //Update password page open
        public Command CommandForUpdatePassword => cmdForUpdatePassword ??= new Command(OnUpdatePasswordClick);
        //Password show and hide event
        public Command CommandForShowHidePassword => cmdForShowHidePassword ??= new Command(async () => await OnShowHidePasswordClick().ConfigureAwait(false));

        //Cancel Update Password popup
        public Command CommandForCancelPopUp => cmdForCancelpopUp ??= new Command(OnCancelClick);

        //password update in server
        public ICommand CommandForSavePassword => cmdForSavePassword ??= new Command(async () => await OnUpdateClick().ConfigureAwait(true));

        //Password show and hide event
        public Command CommandForShowHideConfirmPassword => cmdForShowHideConfirmPassword ??= new Command(async () => await OnShowHideConfirmPasswordClick().ConfigureAwait(true));
        #endregion

        #region Public Method
        //Profile update information in server
        public async Task OnSaveProfileClick()
        {
            // The checks run in a fixed order and stop at the first failure, so one save attempt
            // shows at most one error: name, e-mail present, e-mail format, phone length, then
            // emergency contact length. Only after these are the form built and sent. On success
            // the shared configuration is refreshed, a confirmation is shown and the popup is
            // closed.
            try
            {

                Regex validateEmailRegex = new Regex("^([\\w-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([\\w-]+\\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\\]?)$");
                // Only null and empty are refused here, so a name made only of spaces passes.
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
                // The regex is built again on every save and tested against the property value
                // exactly as typed. Leading or trailing spaces make IsMatch fail, because the
                // pattern is anchored with ^ and $.
                if (!validateEmailRegex.IsMatch(Email))
                {
                    EmailError = InnovativeResource.InnovativeResource.InvalidEmailId;
                    IsEmailErrorVisible = true;
                    return;
                }

                // Refuses a phone of 1 to 9 characters unless it equals DefaultValue. For example,
                // "12345" is refused, while null, "" and "0123456789" (10 characters) pass. An
                // empty value skips the check and is then left out of the form.
                if (phone != null && phone.Length < 10 && phone != InnovativeResource.InnovativeResource.DefaultValue && phone.Length > 0)
                {
                    PhoneError = InnovativeResource.InnovativeResource.EnterPhone;
                    IsPhoneErrorVisible = true;
                    return;
                }
                // Applies the same 1-to-9 rule to EmergencyContact, with its own message and flag.
                if (EmergencyContact != null && EmergencyContact.Length < 10 && EmergencyContact != InnovativeResource.InnovativeResource.DefaultValue && EmergencyContact.Length > 0)
                {
                    EmergencyContactError = InnovativeResource.InnovativeResource.ProfileInvalidPhone;
                    IsEmergencyContactErrorVisible = true;
                    return;
                }
                // The using declaration disposes the form when the method leaves by any path after
                // this point, including the offline return below.
                using var postData = new MultipartFormDataContent();
                // emailVerCode and userphone start as DefaultValue contents, so they are never
                // null at the Dispose calls below. The conditional blocks further down replace
                // them before they join the form.
                var emailVerCode = new StringContent(InnovativeResource.InnovativeResource.DefaultValue);
                var userphone = new StringContent(InnovativeResource.InnovativeResource.DefaultValue);
                // Convert.ToString with the invariant culture turns a code of 1234 into "1234",
                // and a null code into an empty string. This part is always posted, whether or not
                // the phone was verified.
                var userMobVerCode = new StringContent(Convert.ToString(MobilePhoneVerificationCode, CultureInfo.InvariantCulture));
                // The user id is read from Preferences under APIParameter, with ZeroValue returned
                // when nothing has been stored.
                var userIdValue = Preferences.Get(InnovativeResource.InnovativeResource.APIParameter, InnovativeResource.InnovativeResource.ZeroValue);
                var useremail = new StringContent(Email);
                var username = new StringContent(Name);
                var userId = new StringContent(userIdValue);
                // Convert.ToString turns each bool into "True" or "False". All twenty-four
                // switches are sent every time, changed or not.
                var movementStartedByEmail = new StringContent(Convert.ToString(IsEmailVehicleMovementStarted));
                var movementStartedBySms = new StringContent(Convert.ToString(IsSmsVehicleMovementStarted));
                var movementStartedByPush = new StringContent(Convert.ToString(IsPushVehicleMovementStarted));
                var movementEndedByEmail = new StringContent(Convert.ToString(IsEmailVehicleMovementStopped));
                var movementEndedBySms = new StringContent(Convert.ToString(IsSmsVehicleMovementStopped));
                var movementEndedByPush = new StringContent(Convert.ToString(IsPushVehicleMovementStopped));
                var batteryLowByEmail = new StringContent(Convert.ToString(IsEmailVehicleBatteryLow));
                var batteryLowBySms = new StringContent(Convert.ToString(IsSmsVehicleBatteryLow));
                var batteryLowByPush = new StringContent(Convert.ToString(IsPushVehicleBatteryLow));
                var geofenceEnteredByEmail = new StringContent(Convert.ToString(IsEmailVehicleGeofenceEntered));
                var geofenceEnteredBySms = new StringContent(Convert.ToString(IsSmsVehicleGeofenceEntered));
                var geofenceEnteredByPush = new StringContent(Convert.ToString(IsPushVehicleGeofenceEntered));
                var geofenceExitedPermanentByEmail = new StringContent(Convert.ToString(IsEmailVehicleGeofenceExitedPermanent));
                var geofenceExitedPermanentBySms = new StringContent(Convert.ToString(IsSmslVehicleGeofenceExitedPermanent));
                var geofenceExitedPermanentByPush = new StringContent(Convert.ToString(IsPushVehicleGeofenceExitedPermanent));
                var geofenceExitedTempByEmail = new StringContent(Convert.ToString(IsEmailVehicleGeofenceExitedTemporary));
                var geofenceExitedTempBySms = new StringContent(Convert.ToString(IsSmsVehicleGeofenceExitedTemporary));
                var geofenceExitedTempByPush = new StringContent(Convert.ToString(IsPushVehicleGeofenceExitedTemporary));
                var glassbreakByEmail = new StringContent(Convert.ToString(IsEmailVehicleGlassbreak));
                var glassbreakBySms = new StringContent(Convert.ToString(IsSmsVehicleGlassbreak));
                var glassbreakByPush = new StringContent(Convert.ToString(IsPushVehicleGlassbreak));
                var speedingByEmail = new StringContent(Convert.ToString(IsEmailVehicleSpeeding));
                var speedingBySms = new StringContent(Convert.ToString(IsSmsVehicleSpeeding));
                var speedingByPush = new StringContent(Convert.ToString(IsPushVehicleSpeeding));
                // The four identity parts go in first, then the alert switches, each under its own
                // resource-named key. The order of parts does not change which key carries which
                // value.
                postData.Add(useremail, InnovativeResource.InnovativeResource.ProfileEmail);
                postData.Add(userId, InnovativeResource.InnovativeResource.ProfileId);
                postData.Add(username, InnovativeResource.InnovativeResource.ProfileName);
                postData.Add(userMobVerCode, InnovativeResource.InnovativeResource.ProfilePhoneVerificationCode);

                postData.Add(movementStartedByEmail, InnovativeResource.InnovativeResource.UUDeviceOrVehicleMovementStartedByEmailKey);
                postData.Add(movementStartedByPush, InnovativeResource.InnovativeResource.UUDeviceOrVehicleMovementStartedByPushKey);
                postData.Add(movementStartedBySms, InnovativeResource.InnovativeResource.UUDeviceOrVehicleMovementStartedBySmsKey);

                postData.Add(movementEndedByEmail, InnovativeResource.InnovativeResource.UUDeviceOrVehicleMovementEndedByEmailKey);
                postData.Add(movementEndedByPush, InnovativeResource.InnovativeResource.UUDeviceOrVehicleMovementEndedByPushKey);
                postData.Add(movementEndedBySms, InnovativeResource.InnovativeResource.UUDeviceOrVehicleMovementEndedBySmsKey);

                postData.Add(batteryLowByEmail, InnovativeResource.InnovativeResource.UUUserVehicleBatteryLowByEmailKey);
                postData.Add(batteryLowByPush, InnovativeResource.InnovativeResource.UUUserVehicleBatteryLowByPushKey);
                postData.Add(batteryLowBySms, InnovativeResource.InnovativeResource.UUVehicleBatteryLowBySmsKey);

                postData.Add(geofenceEnteredByEmail, InnovativeResource.InnovativeResource.UUVehicleGeofenceEnteredPermanentByEmailKey);
                postData.Add(geofenceEnteredByPush, InnovativeResource.InnovativeResource.UUVehicleGeofenceEnteredPermanentByPushKey);
                postData.Add(geofenceEnteredBySms, InnovativeResource.InnovativeResource.UUVehicleGeofenceEnteredPermanentBySmsKey);

                postData.Add(geofenceExitedPermanentByEmail, InnovativeResource.InnovativeResource.UUVehicleGeofenceExitedPermanentByEmailKey);
                postData.Add(geofenceExitedPermanentByPush, InnovativeResource.InnovativeResource.UUVehicleGeofenceExitedPermanentByPushKey);
                postData.Add(geofenceExitedPermanentBySms, InnovativeResource.InnovativeResource.UUVehicleGeofenceExitedPermanentBySmsKey);

                postData.Add(geofenceExitedTempByEmail, InnovativeResource.InnovativeResource.UUVehicleGeofenceExitedTempByEmailKey);
                postData.Add(geofenceExitedTempByPush, InnovativeResource.InnovativeResource.UUVehicleGeofenceExitedTempByPushKey);
                postData.Add(geofenceExitedTempBySms, InnovativeResource.InnovativeResource.UUVehicleGeofenceExitedTempBySmsKey);

                postData.Add(glassbreakByEmail, InnovativeResource.InnovativeResource.UUVehicleGlassbreakByEmailKey);
                postData.Add(glassbreakByPush, InnovativeResource.InnovativeResource.UUVehicleGlassbreakByPushKey);
                postData.Add(glassbreakBySms, InnovativeResource.InnovativeResource.UUVehicleGlassbreakBySmsKey);

                postData.Add(speedingByEmail, InnovativeResource.InnovativeResource.UUVehicleSpeedingByEmailKey);
                postData.Add(speedingByPush, InnovativeResource.InnovativeResource.UUVehicleSpeedingByPushKey);
                postData.Add(speedingBySms, InnovativeResource.InnovativeResource.UUVehicleSpeedingBySmsKey);
                // Only a null code is left out. An empty string is posted as an empty field under
                // ProfileEmailVerificiationCode.
                if (EmailVerificationCode != null)
                {
                    emailVerCode = new StringContent(EmailVerificationCode);
                    postData.Add(emailVerCode, InnovativeResource.InnovativeResource.ProfileEmailVerificiationCode);
                }
                // A phone that equals DefaultValue passed the length check above and is sent as it
                // is.
                if (phone != null && phone.Length > 0)
                {
                    userphone = new StringContent(phone);
                    postData.Add(userphone, InnovativeResource.InnovativeResource.ProfilePhone);
                }
                // IsBusy is set before the connectivity check. The offline branch below clears it
                // and returns.
                IsBusy = true;
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // The call's result is not used. Success is read from Helper.IsStatusCode
                    // right after this await.
                    await UpdateUserInformationService.PutUpdateUserInfo(postData).ConfigureAwait(true);
                }
                else
                {
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.InternetConnetionHeader, InnovativeResource.InnovativeResource.InternetConnectionMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                    return;
                }
                // On success, the new e-mail is stored under NewBasicAuthUserId, and the shared
                // ConstantsFiels.GetCongigurationList is fetched again so that it matches what was
                // just saved. If the network dropped in between, an alert appears, but the save is
                // still reported as done.
                if (Helper.IsStatusCode)
                {
                    // The server now knows the user by the saved e-mail, so later calls sign with it.
                    Preferences.Set(InnovativeResource.InnovativeResource.NewBasicAuthUserId, Email);
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        ConstantsFiels.GetCongigurationList = await GetUserConfigurationService.GetUserConfiguration().ConfigureAwait(true);
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.InternetConnetionHeader, InnovativeResource.InnovativeResource.InternetConnectionMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                    }
                    // Cleared before the alert is awaited, because DisplayAlert completes only
                    // when the user dismisses the dialog.
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.AfterUserUpdateMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                    // The profile popup closes only after the user dismisses the confirmation. On
                    // failure it stays open so the user can correct the input.
                    await OnCancelPopUpClick().ConfigureAwait(true);
                }
                else
                {
                    IsBusy = false;
                    // Shows whatever text Helper.ErrorMessage holds after the failed call.
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, Helper.ErrorMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
                // Reached after both success and server failure. An exception or the offline
                // return skips these calls.
                useremail.Dispose();
                username.Dispose();
                userId.Dispose();
                emailVerCode.Dispose();
                userphone.Dispose();
                userMobVerCode.Dispose();
            }
            catch (Exception e)
            {
                // IsBusy is cleared here so the busy state does not stay on after an unexpected
                // error.
                HandleException.GlobalError(e);
                IsBusy = false;
            }
        }
        //Popup cancel click
        public static async Task OnCancelPopUpClick()
        {
            // Static, so callers need no view model instance. It pops the top popup with animation
            // and routes any exception to HandleException.GlobalError.
            try
            {
                await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        //Send email verification link in server
        public async Task OnEmailVerificationClick()
        {
            // Unlike the save path, this makes no connectivity check first. A failure comes back
            // through Helper.ErrorMessage or lands in the catch block. Each branch clears IsBusy
            // before awaiting its alert.
            try
            {
                IsBusy = true;
                await ResendemailverificationcodeService.PutSendEmailVerification().ConfigureAwait(true);

                if (Helper.IsStatusCode)
                {
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.AfterEmailVerificationMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
                else
                {
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, Helper.ErrorMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
            }
            catch (Exception e)
            {
                HandleException.GlobalError(e);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Follows the same pattern as OnEmailVerificationClick, with the phone service and the
        /// phone success message. Neither method resets Helper.IsStatusCode afterwards.
        /// </summary>
        public async Task OnPhoneVerificationClick()
        {
            try
            {
                IsBusy = true;
                await ResendphoneverificationcodeService.PutSendPhoneVerification().ConfigureAwait(true);
                if (Helper.IsStatusCode)
                {
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.AfterPhoneVerificationMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
                else
                {
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, Helper.ErrorMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }

            }
            catch (Exception e)
            {
                HandleException.GlobalError(e);
                IsBusy = false;
            }
        }
        //Update popup open event
        public void OnUpdatePasswordClick()
        {
            // Only opens the password panel. Password, ConfirmPassword and their errors keep
            // whatever they held before.
            try
            {
                IsUpdatePasswordPopUpVisible = true;
            }
            catch (Exception e)
            {
                HandleException.GlobalError(e);
            }
        }
        //To show hide password image event
        public Task OnShowHidePasswordClick()
        {
            // Flips IsPasswordVisible and swaps the icon so the two stay paired: true becomes
            // false with OpenEyeImage, and false becomes true with CloseEyeImage. It awaits
            // nothing and returns a finished Task, so the command's ConfigureAwait has no thread
            // to switch.
            try
            {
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
                return Task.FromResult(false);
            }
            catch (Exception e)
            {
                HandleException.GlobalError(e);
                return Task.FromResult(false);
            }
        }

        //Cancel event of update pop up
        public void OnCancelClick()
        {
            // Hides the panel without clearing the entries or their errors, so reopening it shows
            // the same state.
            try
            {
                IsUpdatePasswordPopUpVisible = false;
            }
            catch (Exception e)
            {
                HandleException.GlobalError(e);
            }
        }
        //Update password
        public async Task OnUpdateClick()
        {
            // Checks run in order and stop at the first failure: password present, password
            // strength, confirmation present, then confirmation equal. Only after all four pass
            // does the method set IsBusy and call the server.
            try
            {
                // None of these patterns is anchored, so IsMatch only asks whether some part of
                // the password fits. The password needs at least one digit, one capital A to Z,
                // one lowercase a to z, and one character from the special set.
                Regex containsDigit = new Regex("[0-9]+");
                Regex containsUpperCase = new Regex("[A-Z]+");
                // This succeeds on any run of ten characters, so it passes every password of 10 or
                // more characters. A 9-character password fails here, and a 20-character one
                // passes.
                Regex validatePasswordLength = new Regex(".{10,15}");
                Regex containsLowerCase = new Regex("[a-z]+");
                // Letters outside A to Z and a to z, such as accented letters, count toward
                // neither case rule, and a space is not in the special set.
                Regex containsSpecialCharacter = new Regex("[!@#$%^&*()_+=\\[{\\]};:<>|./?,-]");
                if (string.IsNullOrEmpty(Password))
                {
                    PasswordError = InnovativeResource.InnovativeResource.EnterPassword;
                    IsPasswordErrorVisible = true;
                    return;
                }
                // For example, "Abcdefgh1!" has 10 characters with an uppercase letter, lowercase
                // letters, a digit and '!', so it passes. "abcdefgh1!" fails because it has no
                // uppercase letter. All five failures share the single PasswordPattern message.
                if ((!containsDigit.IsMatch(Password)) || (!containsUpperCase.IsMatch(Password)) || (!validatePasswordLength.IsMatch(Password)) || (!containsLowerCase.IsMatch(Password)) || (!containsSpecialCharacter.IsMatch(Password)))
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

                // String != compares ordinally and is case-sensitive, so "Abc" and "abc" count as
                // a mismatch.
                if (Password != ConfirmPassword)
                {
                    ConfirmPasswordError = InnovativeResource.InnovativeResource.PasswordMismatchError;
                    IsConfirmPasswordErrorVisible = true;
                    return;
                }


                // Set only after every check has passed, so a validation failure never shows the
                // busy state.
                IsBusy = true;

                using var postData = new MultipartFormDataContent();
                var passwordContent = new StringContent(Password);
                var confirmPasswordContent = new StringContent(ConfirmPassword);
                postData.Add(passwordContent, InnovativeResource.InnovativeResource.Password);
                postData.Add(confirmPasswordContent, InnovativeResource.InnovativeResource.PasswordConfirmation);
                await UpdatePasswordService.PutUpdatePassword(postData).ConfigureAwait(true);
                // The string parts are disposed right after the call, and the form itself is
                // disposed by its using declaration when the method ends.
                passwordContent.Dispose();
                confirmPasswordContent.Dispose();

                if (Helper.IsStatusCode)
                {
                    IsBusy = false;
                    // The new password is kept in secure storage under NewBasicAuthPassword, so later
                    // authenticated calls use it. This happens before the fields are cleared,
                    // since clearing them would lose the value.
                    await SecureStorage.SetAsync(InnovativeResource.InnovativeResource.NewBasicAuthPassword, Password).ConfigureAwait(true);

                    // Clearing both entries runs their setters with empty strings, which leaves
                    // the error flags untouched.
                    Password = string.Empty;
                    ConfirmPassword = string.Empty;
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.AfterUpdatePasswordMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
                else
                {
                    IsBusy = false;

                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, Helper.ErrorMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }

                // Reset so that a later reader of the shared flag does not see this call's success
                // as its own.
                Helper.IsStatusCode = false;

            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
                // Clears the busy state that was set before the server call, so an exception does
                // not leave it on.
                IsBusy = false;
            }
        }
        //To show hide confrim password image event
        public Task OnShowHideConfirmPasswordClick()
        {
            // Uses the same pairing as the password toggle, applied to IsConfirmPasswordVisible
            // and DynamicConfirmPasswordImage.
            try
            {
                if (IsConfirmPasswordVisible)
                {
                    IsConfirmPasswordVisible = false;
                    DynamicConfirmPasswordImage = InnovativeResource.InnovativeResource.OpenEyeImage;
                }
                else
                {
                    IsConfirmPasswordVisible = true;
                    DynamicConfirmPasswordImage = InnovativeResource.InnovativeResource.CloseEyeImage;
                }
                return Task.FromResult(false);
            }
            catch (Exception e)
            {
                HandleException.GlobalError(e);
                return Task.FromResult(false);
            }
        }
        //Taking user configuration list
        public async Task GetUserConfigurationData()
        {
            // Replaces the shared ConstantsFiels.GetCongigurationList only when the device reports
            // internet access. Offline, it keeps the old list and shows no alert.
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    ConstantsFiels.GetCongigurationList = await GetUserConfigurationService.GetUserConfiguration().ConfigureAwait(true);
                }
            }
            catch (Exception e)
            {
                HandleException.GlobalError(e);
            }
        }

        #endregion
        #region Constructor
        /// <summary>
        /// The configuration fetch runs without being awaited. The values below therefore come from
        /// whatever list ConstantsFiels.GetCongigurationList holds when the constructor reaches
        /// them.
        /// </summary>
        public ProfileViewModel()
        {
            try
            {
                // Nothing awaits the discarded task, so ConfigureAwait has no effect here.
                // Exceptions inside the fetch are handled by its own catch block.
                _ = GetUserConfigurationData().ConfigureAwait(true);
                if (ConstantsFiels.GetCongigurationList != null)
                {
                    // Name, e-mail and phone are copied only when non-empty. A missing value
                    // leaves the field null instead of running the setter with an empty string.
                    if (!string.IsNullOrEmpty(ConstantsFiels.GetCongigurationList.User.Name))
                    {
                        Name = ConstantsFiels.GetCongigurationList.User.Name;
                    }
                    if (!string.IsNullOrEmpty(ConstantsFiels.GetCongigurationList.User.Email))
                    {
                        Email = ConstantsFiels.GetCongigurationList.User.Email;
                    }
                    if (!string.IsNullOrEmpty(ConstantsFiels.GetCongigurationList.User.Phone))
                    {
                        Phone = ConstantsFiels.GetCongigurationList.User.Phone;
                    }
                    // A verified e-mail hides the e-mail verify control, and an unverified one
                    // shows it. The phone is handled the same way just below.
                    if (ConstantsFiels.GetCongigurationList.User.IsEmailVerified)
                    {
                        IsEmailVerifyVisible = false;
                    }
                    else
                    {
                        IsEmailVerifyVisible = true;
                    }
                    if (ConstantsFiels.GetCongigurationList.User.IsPhoneVerified)
                    {
                        IsPhoneVerifyVisible = false;
                    }
                    else
                    {
                        IsPhoneVerifyVisible = true;
                    }
                }

                // Both password entries start with the visible flag true and CloseEyeImage, the
                // same pairing the toggles keep afterwards.
                IsPasswordVisible = true;
                DynamicPasswordImage = InnovativeResource.InnovativeResource.CloseEyeImage;

                IsConfirmPasswordVisible = true;
                DynamicConfirmPasswordImage = InnovativeResource.InnovativeResource.CloseEyeImage;

                // The alert switches are copied one to one from the User record, mirroring the
                // form parts built in OnSaveProfileClick. A new alert type needs a field, a
                // property, a line here and a form part there.
                if (ConstantsFiels.GetCongigurationList?.User != null)
                {
                    IsEmailVehicleMovementStarted = ConstantsFiels.GetCongigurationList.User.DeviceOrVehicleMovementStartedByEmail;
                    IsSmsVehicleMovementStarted = ConstantsFiels.GetCongigurationList.User.DeviceOrVehicleMovementStartedBySms;
                    IsPushVehicleMovementStarted = ConstantsFiels.GetCongigurationList.User.DeviceOrVehicleMovementStartedByPush;

                    IsEmailVehicleMovementStopped = ConstantsFiels.GetCongigurationList.User.DeviceOrVehicleMovementEndedByEmail;
                    IsSmsVehicleMovementStopped = ConstantsFiels.GetCongigurationList.User.DeviceOrVehicleMovementEndedBySms;
                    IsPushVehicleMovementStopped = ConstantsFiels.GetCongigurationList.User.DeviceOrVehicleMovementEndedByPush;

                    IsEmailVehicleBatteryLow = ConstantsFiels.GetCongigurationList.User.VehicleBatteryLowByEmail;
                    IsSmsVehicleBatteryLow = ConstantsFiels.GetCongigurationList.User.VehicleBatteryLowBySms;
                    IsPushVehicleBatteryLow = ConstantsFiels.GetCongigurationList.User.VehicleBatteryLowByPush;

                    IsEmailVehicleGeofenceEntered = ConstantsFiels.GetCongigurationList.User.VehicleGeofenceEnteredPermanentByEmail;
                    IsSmsVehicleGeofenceEntered = ConstantsFiels.GetCongigurationList.User.VehicleGeofenceEnteredPermanentBySms;
                    IsPushVehicleGeofenceEntered = ConstantsFiels.GetCongigurationList.User.VehicleGeofenceEnteredPermanentByPush;

                    IsEmailVehicleGeofenceExitedPermanent = ConstantsFiels.GetCongigurationList.User.VehicleGeofenceExitedPermanentByEmail;
                    IsSmslVehicleGeofenceExitedPermanent = ConstantsFiels.GetCongigurationList.User.VehicleGeofenceExitedPermanentBySms;
                    IsPushVehicleGeofenceExitedPermanent = ConstantsFiels.GetCongigurationList.User.VehicleGeofenceExitedPermanentByPush;

                    IsEmailVehicleGeofenceExitedTemporary = ConstantsFiels.GetCongigurationList.User.VehicleGeofenceExitedTempByEmail;
                    IsSmsVehicleGeofenceExitedTemporary = ConstantsFiels.GetCongigurationList.User.VehicleGeofenceExitedTempBySms;
                    IsPushVehicleGeofenceExitedTemporary = ConstantsFiels.GetCongigurationList.User.VehicleGeofenceExitedTempByPush;

                    IsEmailVehicleGlassbreak = ConstantsFiels.GetCongigurationList.User.VehicleGlassbreakByEmail;
                    IsSmsVehicleGlassbreak = ConstantsFiels.GetCongigurationList.User.VehicleGlassbreakBySms;
                    IsPushVehicleGlassbreak = ConstantsFiels.GetCongigurationList.User.VehicleGlassbreakByPush;

                    IsEmailVehicleSpeeding = ConstantsFiels.GetCongigurationList.User.VehicleSpeedingByEmail;
                    IsSmsVehicleSpeeding = ConstantsFiels.GetCongigurationList.User.VehicleSpeedingBySms;
                    IsPushVehicleSpeeding = ConstantsFiels.GetCongigurationList.User.VehicleSpeedingByPush;
                }
            }
            catch (Exception e)
            {
                HandleException.GlobalError(e);
            }
        }
        #endregion
        #region Private Variables
        internal INavigation Navigation;
        /// <summary>
        /// Backing fields for the bindable text properties. Each is written only through its
        /// property, so the change event always fires.
        /// </summary>
        string name, nameError;
        string email, emailVerificationCode, emailError, emailVerificationCodeError;
        string phoneError, mobilePhoneVerificationCodeError;
        int? mobilePhoneVerificationCode;
        string emergencyContact, emergencyContactError, phone;
        string password;
        string confirmPassword, dynamicPasswordImage;
        string passwordError, confirmPasswordError, dynamicConfirmPasswordImage;
        bool isNameErrorVisible, isEmergencyContactErrorVisible;
        bool isEmailErrorVisible;
        bool isPhoneErrorVisible;
        bool isEmailVerificationCodeErrorVisible;
        bool isMobilePhoneVerificationCodeErrorVisible;
        bool isUpdatePasswordPopUpVisible;
        bool isPasswordErrorVisible, isConfirmPasswordErrorVisible;
        bool isPasswordVisible, isPhoneVerifyVisible, isEmailVerifyVisible, isConfirmPasswordVisible;
        /// <summary>
        /// Backing fields for the twenty-four alert switches, grouped in threes by alert type in
        /// the order e-mail, SMS, push.
        /// </summary>
        bool isEmailVehicleMovementStarted;
        bool isSmsVehicleMovementStarted;
        bool isPushVehicleMovementStarted;

        bool isEmailVehicleMovementStopped;
        bool isSmsVehicleMovementStopped;
        bool isPushVehicleMovementStopped;

        bool isEmailVehicleBatteryLow;
        bool isSmsVehicleBatteryLow;
        bool isPushVehicleBatteryLow;

        bool isEmailVehicleGeofenceEntered;
        bool isSmsVehicleGeofenceEntered;
        bool isPushVehicleGeofenceEntered;

        bool isEmailVehicleGeofenceExitedPermanent;
        bool isSmslVehicleGeofenceExitedPermanent;
        bool isPushVehicleGeofenceExitedPermanent;

        bool isEmailVehicleGeofenceExitedTemporary;
        bool isSmsVehicleGeofenceExitedTemporary;
        bool isPushVehicleGeofenceExitedTemporary;

        bool isEmailVehicleGlassbreak;
        bool isSmsVehicleGlassbreak;
        bool isPushVehicleGlassbreak;

        bool isEmailVehicleSpeeding;
        bool isSmsVehicleSpeeding;
        bool isPushVehicleSpeeding;
        /// <summary>
        /// Filled on the first read of each command property through ??=, so every binding gets the
        /// same Command instance for the life of this view model.
        /// </summary>
        Command cmdForSaveProfile, cmdForCancel, cmdForEamilVer, cmdForPhoneVer, cmdForUpdatePassword, cmdForShowHidePassword, cmdForCancelpopUp, cmdForSavePassword, cmdForShowHideConfirmPassword;
        #endregion
    }
}
