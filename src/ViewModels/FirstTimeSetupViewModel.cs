using TorsaNor.InnovativeResource;
using TorsaNor.Models;
using TorsaNor.Services;
using TorsaNor.Utilities;
using TorsaNor.Views;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorsaNor.ViewModels
{
    /// <summary>
    /// View model for the first-time setup screen. It loads the pending devices when it is built,
    /// checks the speed limit and alert hours, and sends every alert choice to the server as one
    /// multipart form. Afterwards it picks the next main page from the user configuration that
    /// comes back.
    /// </summary>
    public class FirstTimeSetupViewModel : BaseViewModel
    {
        #region Variables
        /// <summary>
        /// Gets or sets the emailVerificationCode.
        /// </summary>
        /// <value>The emailVerificationCode.</value>
        string emailVerificationCode;

        /// <summary>
        /// Gets or sets the mobilePhone.
        /// </summary>
        /// <value>The mobilePhone.</value>
        string mobilePhone;

        /// <summary>
        /// Gets or sets the deviceActivationCode.
        /// </summary>
        /// <value>The deviceActivationCode.</value>
        string deviceActivationCode;

        /// <summary>
        /// Gets or sets the emailVerificationCodeError.
        /// </summary>
        /// <value>The emailVerificationCodeError.</value>
        string emailVerificationCodeError;

        /// <summary>
        /// Gets or sets the mobilePhoneError.
        /// </summary>
        /// <value>The mobilePhoneError.</value>
        string mobilePhoneError;

        /// <summary>
        /// Gets or sets the mobilePhoneVerificationCodeError.
        /// </summary>
        /// <value>The mobilePhoneVerificationCodeError.</value>
        string mobilePhoneVerificationCodeError;

        /// <summary>
        /// Gets or sets the speedLimitError.
        /// </summary>
        /// <value>The speedLimitError.</value>
        string speedLimitError;

        /// <summary>
        /// Gets or sets the deviceActivationCodeError.
        /// </summary>
        /// <value>The deviceActivationCodeError.</value>
        string deviceActivationCodeError;

        /// <summary>
        /// Gets or sets the vehicleError.
        /// </summary>
        /// <value>The vehicleError.</value>
        string vehicleError;

        /// <summary>
        /// Gets or sets the notificationError.
        /// </summary>
        /// <value>The notificationError.</value>
        string notificationError;

        /// <summary>
        /// Gets or sets the isEmailVerificationCodeErrorVisible.
        /// </summary>
        /// <value>The isEmailVerificationCodeErrorVisible.</value>
        bool isEmailVerificationCodeErrorVisible;

        /// <summary>
        /// Gets or sets the isMobilePhoneeErrorVisible.
        /// </summary>
        /// <value>The isMobilePhoneeErrorVisible.</value>
        bool isMobilePhoneeErrorVisible;

        /// <summary>
        /// Gets or sets the isMobilePhoneVerificationCodeErrorVisible.
        /// </summary>
        /// <value>The isMobilePhoneVerificationCodeErrorVisible.</value>
        bool isMobilePhoneVerificationCodeErrorVisible;

        /// <summary>
        /// Gets or sets the isSpeedLimitErrorVisible.
        /// </summary>
        /// <value>The isSpeedLimitErrorVisible.</value>
        bool isSpeedLimitErrorVisible;

        /// <summary>
        /// Gets or sets the isDeviceActivationCodeErrorVisible.
        /// </summary>
        /// <value>The isDeviceActivationCodeErrorVisible.</value>
        bool isDeviceActivationCodeErrorVisible;

        /// <summary>
        /// Gets or sets the isEmailVehicleMovementStarted.
        /// </summary>
        /// <value>The isEmailVehicleMovementStarted.</value>
        bool isEmailVehicleMovementStarted;

        /// <summary>
        /// Gets or sets the isSmsVehicleMovementStarted.
        /// </summary>
        /// <value>The isSmsVehicleMovementStarted.</value>
        bool isSmsVehicleMovementStarted;

        /// <summary>
        /// Gets or sets the isPushVehicleMovementStarted.
        /// </summary>
        /// <value>The isPushVehicleMovementStarted.</value>
        bool isPushVehicleMovementStarted;

        /// <summary>
        /// Gets or sets the isEmailVehicleMovementStopped.
        /// </summary>
        /// <value>The isEmailVehicleMovementStopped.</value>
        bool isEmailVehicleMovementStopped;

        /// <summary>
        /// Gets or sets the isSmsVehicleMovementStopped.
        /// </summary>
        /// <value>The isSmsVehicleMovementStopped.</value>
        bool isSmsVehicleMovementStopped;

        /// <summary>
        /// Gets or sets the isPushVehicleMovementStopped.
        /// </summary>
        /// <value>The isPushVehicleMovementStopped.</value>
        bool isPushVehicleMovementStopped;

        /// <summary>
        /// Gets or sets the isEmailVehicleBatteryLow.
        /// </summary>
        /// <value>The isEmailVehicleBatteryLow.</value>
        bool isEmailVehicleBatteryLow;

        /// <summary>
        /// Gets or sets the isSmsVehicleBatteryLow.
        /// </summary>
        /// <value>The isSmsVehicleBatteryLow.</value>
        bool isSmsVehicleBatteryLow;

        /// <summary>
        /// Gets or sets the isPushVehicleBatteryLow.
        /// </summary>
        /// <value>The isPushVehicleBatteryLow.</value>
        bool isPushVehicleBatteryLow;

        /// <summary>
        /// Gets or sets the isEmailVehicleGeofenceEntered.
        /// </summary>
        /// <value>The isEmailVehicleGeofenceEntered.</value>
        bool isEmailVehicleGeofenceEntered;

        /// <summary>
        /// Gets or sets the isSmsVehicleGeofenceEntered.
        /// </summary>
        /// <value>The isSmsVehicleGeofenceEntered.</value>
        bool isSmsVehicleGeofenceEntered;

        /// <summary>
        /// Gets or sets the isPushVehicleGeofenceEntered.
        /// </summary>
        /// <value>The isPushVehicleGeofenceEntered.</value>
        bool isPushVehicleGeofenceEntered;

        /// <summary>
        /// Gets or sets the isEmailVehicleGeofenceExitedPermanent.
        /// </summary>
        /// <value>The isEmailVehicleGeofenceExitedPermanent.</value>
        bool isEmailVehicleGeofenceExitedPermanent;

        /// <summary>
        /// Gets or sets the isSmslVehicleGeofenceExitedPermanent.
        /// </summary>
        /// <value>The isSmslVehicleGeofenceExitedPermanent.</value>
        bool isSmslVehicleGeofenceExitedPermanent;

        /// <summary>
        /// Gets or sets the isPushVehicleGeofenceExitedPermanent.
        /// </summary>
        /// <value>The isPushVehicleGeofenceExitedPermanent.</value>
        bool isPushVehicleGeofenceExitedPermanent;

        /// <summary>
        /// Gets or sets the isEmailVehicleGeofenceExitedTemporary.
        /// </summary>
        /// <value>The isEmailVehicleGeofenceExitedTemporary.</value>
        bool isEmailVehicleGeofenceExitedTemporary;

        /// <summary>
        /// Gets or sets the isSmsVehicleGeofenceExitedTemporary.
        /// </summary>
        /// <value>The isSmsVehicleGeofenceExitedTemporary.</value>
        bool isSmsVehicleGeofenceExitedTemporary;

        /// <summary>
        /// Gets or sets the isPushVehicleGeofenceExitedTemporary.
        /// </summary>
        /// <value>The isPushVehicleGeofenceExitedTemporary.</value>
        bool isPushVehicleGeofenceExitedTemporary;

        /// <summary>
        /// Gets or sets the isEmailVehicleGlassbreak.
        /// </summary>
        /// <value>The isEmailVehicleGlassbreak.</value>
        bool isEmailVehicleGlassbreak;

        /// <summary>
        /// Gets or sets the isSmsVehicleGlassbreak.
        /// </summary>
        /// <value>The isSmsVehicleGlassbreak.</value>
        bool isSmsVehicleGlassbreak;

        /// <summary>
        /// Gets or sets the isPushVehicleGlassbreak.
        /// </summary>
        /// <value>The isPushVehicleGlassbreak.</value>
        bool isPushVehicleGlassbreak;

        /// <summary>
        /// Gets or sets the isEmailVehicleSpeeding.
        /// </summary>
        /// <value>The isEmailVehicleSpeeding.</value>
        bool isEmailVehicleSpeeding;

        /// <summary>
        /// Gets or sets the isSmsVehicleSpeeding.
        /// </summary>
        /// <value>The isSmsVehicleSpeeding.</value>
        bool isSmsVehicleSpeeding;

        /// <summary>
        /// Gets or sets the isPushVehicleSpeeding.
        /// </summary>
        /// <value>The isPushVehicleSpeeding.</value>
        bool isPushVehicleSpeeding;

        /// <summary>
        /// Gets or sets the isVisibleErrorVehicle.
        /// </summary>
        /// <value>The isVisibleErrorVehicle.</value>
        bool isVisibleErrorVehicle;

        /// <summary>
        /// Gets or sets the isVisiblePendingVehicle.
        /// </summary>
        /// <value>The isVisiblePendingVehicle.</value>
        bool isVisiblePendingVehicle;

        /// <summary>
        /// Gets or sets the isVisibleNotificationError.
        /// </summary>
        /// <value>The isVisibleNotificationError.</value>
        bool isVisibleNotificationError;

        /// <summary>
        /// Gets or sets the notificationEndTime.
        /// </summary>
        /// <value>The notificationEndTime.</value>
        TimeSpan? notificationEndTime;

        /// <summary>
        /// Gets or sets the notificationStarTime.
        /// </summary>
        /// <value>The notificationStarTime.</value>
        TimeSpan? notificationStarTime;

        /// <summary>
        /// The navigation
        /// </summary>
        internal INavigation Navigation;

        /// <summary>
        /// Gets or sets the mobilePhoneVerificationCode.
        /// </summary>
        /// <value>The mobilePhoneVerificationCode.</value>
        int? mobilePhoneVerificationCode;

        /// <summary>
        /// Gets or sets the speedLimit.
        /// </summary>
        /// <value>The speedLimit.</value>
        int? speedLimit;

        /// <summary>
        /// pendingVehicleList
        /// </summary>
        ObservableCollection<PendingVehicle> pendingVehicleList;

        /// <summary>
        /// Gets or sets the selectedVehicle.
        /// </summary>
        /// <value>The selectedVehicle.</value>
        PendingVehicle selectedVehicle;

        #endregion

        #region Commands        
        /// <summary>
        /// For First Time Setup Command
        /// </summary>
        Command cmdForFirstTimeSetup;

        /// <summary>
        /// CommandForCancel
        /// </summary>
        Command cmdForCancel;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FirstTimeSetupViewModel"/> class.
        /// </summary>
        public FirstTimeSetupViewModel()
        {
            try
            {
                // The constructor cannot await, so the load starts and the constructor returns
                // right away. Errors thrown after the first await are handled inside
                // GetPendingVehicleList, not by the catch here. PendingVehicleList stays null
                // until the call finishes, and OnContinueClick then treats it as having no
                // devices.
                GetPendingVehicleList().ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible notification error.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visible notification error; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisibleNotificationError
        {
            get
            {
                return isVisibleNotificationError;
            }
            set
            {
                isVisibleNotificationError = value;
                OnPropertyChanged(nameof(IsVisibleNotificationError));
            }
        }

        /// <summary>
        /// Gets or sets the notification error.
        /// </summary>
        /// <value>
        /// The notification error.
        /// </value>
        public string NotificationError
        {
            get
            {
                return notificationError;
            }
            set
            {
                notificationError = value;
                OnPropertyChanged(nameof(NotificationError));
            }
        }

        /// <summary>
        /// Gets or sets the email verification code.
        /// </summary>
        /// <value>
        /// The email verification code.
        /// </value>
        public string EmailVerificationCode
        {
            get
            {
                return emailVerificationCode;
            }
            set
            {
                emailVerificationCode = value;
                // A null value throws here before the change notice is raised. An empty string
                // leaves the error state as it is, and any non-empty text hides the error.
                if (emailVerificationCode.Length > 0)
                {
                    IsEmailVerificationCodeErrorVisible = false;
                }
                OnPropertyChanged(nameof(EmailVerificationCode));
            }
        }

        /// <summary>
        /// Gets or sets the mobile phone.
        /// </summary>
        /// <value>The mobile phone.</value>
        public string MobilePhone
        {
            get
            {
                return mobilePhone;
            }
            set
            {
                mobilePhone = value;
                // Same rule as the email code: null throws, and non-empty input hides the phone
                // error.
                if (mobilePhone.Length > 0)
                {
                    IsMobilePhoneeErrorVisible = false;
                }
                OnPropertyChanged(nameof(MobilePhone));
            }
        }

        /// <summary>
        /// Gets or sets the mobile phone verification code.
        /// </summary>
        /// <value>The mobile phone verification code.</value>
        public int? MobilePhoneVerificationCode
        {
            get
            {
                return mobilePhoneVerificationCode;
            }
            set
            {
                mobilePhoneVerificationCode = value;
                OnPropertyChanged(nameof(MobilePhoneVerificationCode));
            }
        }

        /// <summary>
        /// Gets or sets the speed limit.
        /// </summary>
        /// <value>The speed limit.</value>
        public int? SpeedLimit
        {
            get
            {
                return speedLimit;
            }
            set
            {
                speedLimit = value;
                // Only a positive limit hides the error. Null, zero or a negative value leaves the
                // error visibility unchanged.
                if (SpeedLimit != null)
                {
                    if (SpeedLimit > 0)
                    {
                        IsSpeedLimitErrorVisible = false;
                    }
                }
                OnPropertyChanged(nameof(SpeedLimit));
            }
        }

        /// <summary>
        /// Gets or sets the device activation code.
        /// </summary>
        /// <value>
        /// The device activation code.
        /// </value>
        public string DeviceActivationCode
        {
            get
            {
                return deviceActivationCode;
            }
            set
            {
                deviceActivationCode = value;
                // Null throws here. Any non-empty code hides the activation error.
                if (deviceActivationCode.Length > 0)
                {
                    IsDeviceActivationCodeErrorVisible = false;
                }
                OnPropertyChanged(nameof(DeviceActivationCode));
            }
        }

        /// <summary>
        /// Gets or sets the email verification code error.
        /// </summary>
        /// <value>
        /// The email verification code error.
        /// </value>
        public string EmailVerificationCodeError
        {
            get
            {
                return emailVerificationCodeError;
            }
            set
            {
                emailVerificationCodeError = value;
                OnPropertyChanged(nameof(EmailVerificationCodeError));
            }
        }

        /// <summary>
        /// Gets or sets the mobile phone error.
        /// </summary>
        /// <value>
        /// The mobile phone error.
        /// </value>
        public string MobilePhoneError
        {
            get
            {
                return mobilePhoneError;
            }
            set
            {
                mobilePhoneError = value;
                OnPropertyChanged(nameof(MobilePhoneError));
            }
        }

        /// <summary>
        /// Gets or sets the mobile phone verification code error.
        /// </summary>
        /// <value>
        /// The mobile phone verification code error.
        /// </value>
        public string MobilePhoneVerificationCodeError
        {
            get
            {
                return mobilePhoneVerificationCodeError;
            }
            set
            {
                mobilePhoneVerificationCodeError = value;
                OnPropertyChanged(nameof(MobilePhoneVerificationCodeError));
            }
        }

        /// <summary>
        /// Gets or sets the speed limit error.
        /// </summary>
        /// <value>
        /// The speed limit error.
        /// </value>
        public string SpeedLimitError
        {
            get
            {
                return speedLimitError;
            }
            set
            {
                speedLimitError = value;
                OnPropertyChanged(nameof(SpeedLimitError));
            }
        }

        /// <summary>
        /// Gets or sets the device activation code error.
        /// </summary>
        /// <value>
        /// The device activation code error.
        /// </value>
        public string DeviceActivationCodeError
        {
            get
            {
                return deviceActivationCodeError;
            }
            set
            {
                deviceActivationCodeError = value;
                OnPropertyChanged(nameof(DeviceActivationCodeError));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is email verification code error visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is email verification code error visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmailVerificationCodeErrorVisible
        {
            get
            {
                return isEmailVerificationCodeErrorVisible;
            }
            set
            {
                isEmailVerificationCodeErrorVisible = value;
                OnPropertyChanged(nameof(IsEmailVerificationCodeErrorVisible));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is mobile phonee error visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is mobile phonee error visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsMobilePhoneeErrorVisible
        {
            get
            {
                return isMobilePhoneeErrorVisible;
            }
            set
            {
                isMobilePhoneeErrorVisible = value;
                OnPropertyChanged(nameof(IsMobilePhoneeErrorVisible));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is mobile phone verification code error visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is mobile phone verification code error visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsMobilePhoneVerificationCodeErrorVisible
        {
            get
            {
                return isMobilePhoneVerificationCodeErrorVisible;
            }
            set
            {
                isMobilePhoneVerificationCodeErrorVisible = value;
                OnPropertyChanged(nameof(IsMobilePhoneVerificationCodeErrorVisible));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is speed limit error visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is speed limit error visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsSpeedLimitErrorVisible
        {
            get
            {
                return isSpeedLimitErrorVisible;
            }
            set
            {
                isSpeedLimitErrorVisible = value;
                OnPropertyChanged(nameof(IsSpeedLimitErrorVisible));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is device activation code error visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is device activation code error visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsDeviceActivationCodeErrorVisible
        {
            get
            {
                return isDeviceActivationCodeErrorVisible;
            }
            set
            {
                isDeviceActivationCodeErrorVisible = value;
                OnPropertyChanged(nameof(IsDeviceActivationCodeErrorVisible));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is email vehicle movement started.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is email vehicle movement started; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets a value indicating whether this instance is SMS vehicle movement started.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is SMS vehicle movement started; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets a value indicating whether this instance is push vehicle movement started.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is push vehicle movement started; otherwise, <c>false</c>.
        /// </value>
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
        /// Gets or sets a value indicating whether this instance is email vehicle movement stopped.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is email vehicle movement stopped; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets a value indicating whether this instance is SMS vehicle movement stopped.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is SMS vehicle movement stopped; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets a value indicating whether this instance is push vehicle movement stopped.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is push vehicle movement stopped; otherwise, <c>false</c>.
        /// </value>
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
        /// Gets or sets a value indicating whether this instance is email vehicle battery low.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is email vehicle battery low; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets a value indicating whether this instance is SMS vehicle battery low.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is SMS vehicle battery low; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets a value indicating whether this instance is push vehicle battery low.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is push vehicle battery low; otherwise, <c>false</c>.
        /// </value>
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
        /// Gets or sets a value indicating whether this instance is email vehicle geofence entered.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is email vehicle geofence entered; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets a value indicating whether this instance is SMS vehicle geofence entered.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is SMS vehicle geofence entered; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets a value indicating whether this instance is push vehicle geofence entered.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is push vehicle geofence entered; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets a value indicating whether this instance is email vehicle geofence exited permanent.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is email vehicle geofence exited permanent; otherwise, <c>false</c>.
        /// </value>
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
        /// Gets or sets a value indicating whether this instance is SMSL vehicle geofence exited permanent.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is SMSL vehicle geofence exited permanent; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets a value indicating whether this instance is push vehicle geofence exited permanent.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is push vehicle geofence exited permanent; otherwise, <c>false</c>.
        /// </value>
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
        /// Gets or sets a value indicating whether this instance is email vehicle geofence exited temporary.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is email vehicle geofence exited temporary; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets a value indicating whether this instance is SMS vehicle geofence exited temporary.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is SMS vehicle geofence exited temporary; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets a value indicating whether this instance is push vehicle geofence exited temporary.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is push vehicle geofence exited temporary; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets a value indicating whether this instance is email vehicle glassbreak.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is email vehicle glassbreak; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets a value indicating whether this instance is SMS vehicle glassbreak.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is SMS vehicle glassbreak; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets a value indicating whether this instance is push vehicle glassbreak.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is push vehicle glassbreak; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets a value indicating whether this instance is email vehicle speeding.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is email vehicle speeding; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets a value indicating whether this instance is SMS vehicle speeding.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is SMS vehicle speeding; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets a value indicating whether this instance is push vehicle speeding.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is push vehicle speeding; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets the pending vehicle list.
        /// </summary>
        /// <value>The pending vehicle list.</value>
        public ObservableCollection<PendingVehicle> PendingVehicleList
        {
            get
            {
                return pendingVehicleList;
            }
            set
            {
                pendingVehicleList = value;
                OnPropertyChanged(nameof(PendingVehicleList));
            }
        }

        /// <summary>
        /// Gets or sets the notification star time.
        /// </summary>
        /// <value>The notification star time.</value>
        public TimeSpan? NotificationStarTime
        {
            get
            {
                return notificationStarTime;
            }
            set
            {
                notificationStarTime = value;
                // A null time is not equal to TimeSpan.Zero, so an unset start or end time also
                // counts as set here and hides the error. Only an explicit midnight value on
                // either side keeps the error visible.
                if (NotificationStarTime != TimeSpan.Zero && NotificationEndTime != TimeSpan.Zero)
                {
                    IsVisibleNotificationError = false;
                }
                OnPropertyChanged(nameof(NotificationStarTime));
            }
        }

        /// <summary>
        /// Gets or sets the notification end time.
        /// </summary>
        /// <value>The notification end time.</value>
        public TimeSpan? NotificationEndTime
        {
            get
            {
                return notificationEndTime;
            }
            set
            {
                notificationEndTime = value;
                // This uses the same rule as the start-time setter. Null is treated as set, and
                // only a zero TimeSpan on either side leaves IsVisibleNotificationError unchanged.
                if (NotificationStarTime != TimeSpan.Zero && NotificationEndTime != TimeSpan.Zero)
                {
                    IsVisibleNotificationError = false;
                }
                OnPropertyChanged(nameof(NotificationEndTime));
            }
        }

        /// <summary>
        /// Gets or sets the selected vehicle.
        /// </summary>
        /// <value>The selected vehicle.</value>
        public PendingVehicle SelectedVehicle
        {
            get
            {
                return selectedVehicle;
            }
            set
            {
                selectedVehicle = value;

                // Clearing the selection shows the vehicle error, and choosing a vehicle hides it.
                if (selectedVehicle == null)
                {
                    IsVisibleErrorVehicle = true;
                }
                else
                {
                    IsVisibleErrorVehicle = false;
                }
                OnPropertyChanged(nameof(SelectedVehicle));
            }
        }

        /// <summary>
        /// Gets or sets the vehicle error.
        /// </summary>
        /// <value>The vehicle error.</value>
        public string VehicleError
        {
            get
            {
                return vehicleError;
            }
            set
            {
                vehicleError = value;
                OnPropertyChanged(nameof(VehicleError));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible error vehicle.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visible error vehicle; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisibleErrorVehicle
        {
            get
            {
                return isVisibleErrorVehicle;
            }
            set
            {
                isVisibleErrorVehicle = value;
                OnPropertyChanged(nameof(IsVisibleErrorVehicle));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible pending vehicle.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visible pending vehicle; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisiblePendingVehicle
        {
            get
            {
                return isVisiblePendingVehicle;
            }
            set
            {
                isVisiblePendingVehicle = value;
                OnPropertyChanged(nameof(IsVisiblePendingVehicle));
            }
        }

        #region For First Time Setup

        /// <summary>
        /// Gets the command for first time setup.
        /// </summary>
        /// <value>The command for first time setup.</value>
        public Command CommandForFristTimeSetup
        {
            get
            {
                // The command is created once, on first access, and reused after that. Its async
                // lambda is not awaited by Command, so OnContinueClick catches its own exceptions.
                return cmdForFirstTimeSetup ??
                    (cmdForFirstTimeSetup = new Command(async () => await OnContinueClick()));
            }
        }
        #endregion

        #region For CommandForCancel
        /// <summary>
        /// Gets the command for cancel.
        /// </summary>
        /// <value>The command for cancel.</value>
        public Command CommandForCancel
        {
            get
            {
                return cmdForCancel ??
                   (cmdForCancel = new Command((() =>
                   {
                       try
                       {
                           // Cancel skips setup completely. Nothing is sent, and the main page
                           // replaces this screen.
                           Application.Current.MainPage = new MasterContainerPage();
                       }
                       catch (Exception ex)
                       {
                           HandleException.GlobalError(ex);
                       }
                   })));
            }
        }
        #endregion
        /// <summary>
        /// Call UpdateSetupStatus service
        /// </summary>
        public async Task OnContinueClick()
        {
            try
            {
                // A vehicle must be chosen only when the server offered at least one pending
                // device. With a null or empty list, setup continues and no pending-device field
                // is sent.
                if (PendingVehicleList != null && PendingVehicleList.Count > 0
                    && SelectedVehicle == null)
                {
                    VehicleError = InnovativeResource.InnovativeResource
                                  .FTSVehicleSelectErrorKey;
                    IsVisibleErrorVehicle = true;
                    return;
                }
                // Setup is rejected only when both times are exactly midnight and the speed limit
                // is 0 or null. One non-zero time or a positive speed limit is enough to pass. An
                // untouched (null) time counts as midnight.
                if ((NotificationEndTime ?? TimeSpan.Zero) == TimeSpan.Zero && (NotificationStarTime ?? TimeSpan.Zero) == TimeSpan.Zero
                    && (SpeedLimit == 0 || SpeedLimit == null))
                {
                    SpeedLimitError = InnovativeResource.InnovativeResource
                                    .FTSAccountValidationKey;
                    IsSpeedLimitErrorVisible = true;
                    return;
                }
                IsBusy = true;
                // The using block disposes the form and every StringContent that was added to it.
                // Parts that were built but never added, such as an unused
                // phoneVerificationCodeContent or the empty placeholders, are not disposed by it.
                using (var postData = new MultipartFormDataContent())
                {
                    // A TimeSpan is formatted with the invariant culture, so 8:30 AM is sent as
                    // "08:30:00". A null time is sent as an empty string.
                    var notificationsStartAt = new StringContent(Convert.ToString(NotificationStarTime,
                                               CultureInfo.InvariantCulture));
                    var notificationsEndAt = new StringContent(Convert.ToString(NotificationEndTime,
                                               CultureInfo.InvariantCulture));
                    // This is built on every submit, but it is only added to the form when the
                    // code is positive.
                    var phoneVerificationCodeContent = new StringContent(Convert.ToString(MobilePhoneVerificationCode,
                                              CultureInfo.InvariantCulture));
                    // Convert.ToString on a bool gives "True" or "False" with a capital first
                    // letter. That is the form the server receives for each alert flag.
                    StringContent movementStartedByEmail =
                     new StringContent(Convert.ToString(IsEmailVehicleMovementStarted));
                    StringContent movementStartedBySms =
                        new StringContent(Convert.ToString(IsSmsVehicleMovementStarted));
                    StringContent movementStartedByPush =
                        new StringContent(Convert.ToString(IsPushVehicleMovementStarted));
                    StringContent movementEndedByEmail =
                        new StringContent(Convert.ToString(IsEmailVehicleMovementStopped));
                    StringContent movementEndedBySms =
                        new StringContent(Convert.ToString(IsSmsVehicleMovementStopped));
                    StringContent movementEndedByPush =
                        new StringContent(Convert.ToString(IsPushVehicleMovementStopped));
                    StringContent batteryLowByEmail =
                        new StringContent(Convert.ToString(IsEmailVehicleBatteryLow));
                    StringContent batteryLowBySms =
                        new StringContent(Convert.ToString(IsSmsVehicleBatteryLow));
                    StringContent batteryLowByPush =
                        new StringContent(Convert.ToString(IsPushVehicleBatteryLow));
                    StringContent geofenceEnteredByEmail =
                        new StringContent(Convert.ToString(IsEmailVehicleGeofenceEntered));
                    StringContent geofenceEnteredBySms =
                        new StringContent(Convert.ToString(IsSmsVehicleGeofenceEntered));
                    StringContent geofenceEnteredByPush =
                        new StringContent(Convert.ToString(IsPushVehicleGeofenceEntered));
                    StringContent geofenceExitedPermanentByEmail =
                        new StringContent(Convert.ToString(IsEmailVehicleGeofenceExitedPermanent));
                    // The SMS flag for a permanent geofence exit comes from the property spelled
                    // IsSmslVehicleGeofenceExitedPermanent. Keep this name in step with the view
                    // binding.
                    StringContent geofenceExitedPermanentBySms =
                        new StringContent(Convert.ToString(IsSmslVehicleGeofenceExitedPermanent));
                    StringContent geofenceExitedPermanentByPush =
                        new StringContent(Convert.ToString(IsPushVehicleGeofenceExitedPermanent));
                    StringContent geofenceExitedTempByEmail =
                        new StringContent(Convert.ToString(IsEmailVehicleGeofenceExitedTemporary));
                    StringContent geofenceExitedTempBySms =
                        new StringContent(Convert.ToString(IsSmsVehicleGeofenceExitedTemporary));
                    StringContent geofenceExitedTempByPush =
                        new StringContent(Convert.ToString(IsPushVehicleGeofenceExitedTemporary));
                    StringContent glassbreakByEmail =
                        new StringContent(Convert.ToString(IsEmailVehicleGlassbreak));
                    StringContent glassbreakBySms =
                        new StringContent(Convert.ToString(IsSmsVehicleGlassbreak));
                    StringContent glassbreakByPush =
                        new StringContent(Convert.ToString(IsPushVehicleGlassbreak));
                    StringContent speedingByEmail =
                        new StringContent(Convert.ToString(IsEmailVehicleSpeeding));
                    StringContent speedingBySms =
                        new StringContent(Convert.ToString(IsSmsVehicleSpeeding));
                    StringContent speedingByPush =
                        new StringContent(Convert.ToString(IsPushVehicleSpeeding));
                    // This placeholder is only replaced and added when a vehicle is selected.
                    // Otherwise no pending-device field goes into the form.
                    StringContent pendingDeviceId =
                        new StringContent(string.Empty);
                    // Convert.ToString on a null int? gives an empty string, so speedLimitContent is
                    // never null. The null check below always passes, and the speed-limit field is
                    // always sent, possibly empty. For example, a SpeedLimit of 80 is sent as "80".
                    var speedLimitContent = new StringContent(Convert.ToString(SpeedLimit,
                                               CultureInfo.InvariantCulture));
                    StringContent emailVerificationCodeContent = new StringContent(string.Empty);
                    // If the user id was never stored in preferences, the fallback resource value
                    // is sent as the user id.
                    StringContent userId = new StringContent(Preferences.Get(
                                              InnovativeResource.InnovativeResource.APIParameter,
                                              InnovativeResource.InnovativeResource.ZeroValue));

                    postData.Add(notificationsStartAt, InnovativeResource.InnovativeResource
                                     .FTSNotificationsStartAtKey);
                    postData.Add(notificationsEndAt, InnovativeResource.InnovativeResource
                                     .FTSNotificationsEndAtKey);
                    if (speedLimitContent != null)
                    {
                        postData.Add(speedLimitContent, InnovativeResource.InnovativeResource
                                         .FTSSpeedLimitKey);
                    }
                    if (SelectedVehicle != null)
                    {
                        pendingDeviceId = new StringContent(Convert.ToString
                                                                 (SelectedVehicle.DeviceId,
                                                                                CultureInfo.
                                                                                InvariantCulture));
                        postData.Add(pendingDeviceId, InnovativeResource.InnovativeResource.
                                                          FTSPendingDevicesIdKey);
                    }
                    postData.Add(movementStartedByEmail,
                                 InnovativeResource.InnovativeResource.
                                 FTSDeviceOrVehicleMovementStartedByEmailKey);
                    postData.Add(movementStartedByPush,
                                 InnovativeResource.InnovativeResource.
                                 FTSDeviceOrVehicleMovementStartedByPushKey);
                    postData.Add(movementStartedBySms,
                                 InnovativeResource.InnovativeResource.
                                 FTSDeviceOrVehicleMovementStartedBySmsKey);
                    postData.Add(movementEndedByEmail,
                                 InnovativeResource.InnovativeResource.
                                 FTSDeviceOrVehicleMovementEndedByEmailKey);
                    postData.Add(movementEndedByPush,
                                 InnovativeResource.InnovativeResource.
                                 FTSDeviceOrVehicleMovementEndedByPushKey);
                    postData.Add(movementEndedBySms,
                                 InnovativeResource.InnovativeResource.
                                 FTSDeviceOrVehicleMovementEndedBySmsKey);
                    // An empty string still passes this check and is sent as the email
                    // verification code. Only null leaves the field out.
                    if (EmailVerificationCode != null)
                    {
                        emailVerificationCodeContent = new StringContent(EmailVerificationCode);
                        postData.Add(emailVerificationCodeContent,
                            InnovativeResource.InnovativeResource.FTSEmailVerificationCodeKey);
                    }
                    // Comparing a null int? with 0 is false, so a missing or non-positive phone
                    // code is left out of the form.
                    if (MobilePhoneVerificationCode > 0)
                    {

                        postData.Add(phoneVerificationCodeContent, InnovativeResource.InnovativeResource.
                                               FTSPhoneVerificationCodeKey);
                    }
                    postData.Add(userId,
                        InnovativeResource.InnovativeResource.FTSUserIdKey);
                    postData.Add(batteryLowByEmail,
                                 InnovativeResource.InnovativeResource.
                                 FTSUserVehicleBatteryLowByEmailKey);
                    postData.Add(batteryLowByPush,
                                InnovativeResource.InnovativeResource.
                                FTSUserVehicleBatteryLowByPushKey);
                    postData.Add(batteryLowBySms,
                                 InnovativeResource.InnovativeResource.
                                 FTSUserVehicleBatteryLowBySmsKey);
                    // The geofence-entered flags are sent under keys whose names contain
                    // "Permanent", even though the properties do not.
                    postData.Add(geofenceEnteredByEmail,
                                 InnovativeResource.InnovativeResource.
                                 FTSUserVehicleGeofenceEnteredPermanentByEmailKey);
                    postData.Add(geofenceEnteredByPush,
                                 InnovativeResource.InnovativeResource.
                                 FTSUserVehicleGeofenceEnteredPermanentByPushKey);
                    postData.Add(geofenceEnteredBySms,
                                 InnovativeResource.InnovativeResource.
                                 FTSUserVehicleGeofenceEnteredPermanentBySmsKey);

                    postData.Add(geofenceExitedPermanentByEmail,
                                 InnovativeResource.InnovativeResource.
                                 FTSUserVehicleGeofenceExitedPermanentByEmailKey);
                    postData.Add(geofenceExitedPermanentByPush,
                                 InnovativeResource.InnovativeResource.
                                 FTSUserVehicleGeofenceExitedPermanentByPushKey);
                    postData.Add(geofenceExitedPermanentBySms,
                                 InnovativeResource.InnovativeResource.
                                 FTSUserVehicleGeofenceExitedPermanentBySmsKey);
                    postData.Add(geofenceExitedTempByEmail,
                                 InnovativeResource.InnovativeResource.
                                 FTSUserVehicleGeofenceExitedTempByEmailKey);
                    postData.Add(geofenceExitedTempByPush,
                                 InnovativeResource.InnovativeResource.
                                 FTSUserVehicleGeofenceExitedTempByPushKey);
                    postData.Add(geofenceExitedTempBySms,
                                 InnovativeResource.InnovativeResource.
                                 FTSUserVehicleGeofenceExitedTempBySmsKey);
                    postData.Add(glassbreakByEmail,
                                 InnovativeResource.InnovativeResource.
                                 FTSUserVehicleGlassbreakByEmailKey);
                    postData.Add(glassbreakByPush,
                                 InnovativeResource.InnovativeResource.
                                 FTSUserVehicleGlassbreakByPushKey);
                    postData.Add(glassbreakBySms,
                                 InnovativeResource.InnovativeResource.
                                 FTSUserVehicleGlassbreakBySmsKey);
                    postData.Add(speedingByEmail,
                                 InnovativeResource.InnovativeResource.
                                 FTSUserVehicleSpeedingByEmailKey);
                    postData.Add(speedingByPush,
                                 InnovativeResource.InnovativeResource.
                                 FTSUserVehicleSpeedingByPushKey);
                    postData.Add(speedingBySms,
                                 InnovativeResource.InnovativeResource.
                                 FTSUserVehicleSpeedingBySmsKey);
                    // With no network the form is not sent. The user sees only the connectivity
                    // alert, and the status check below is skipped.
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        await UpdateSetupStatusService.PutUpdateSetupStatus(postData)
                                                       .ConfigureAwait(true);
                    }
                    else
                    {
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert
                                  (InnovativeResource.InnovativeResource
                                  .InternetConnetionHeader,
                                  InnovativeResource.InnovativeResource
                                  .InternetConnectionMessage,
                                  InnovativeResource.InnovativeResource.CancelButton)
                                  .ConfigureAwait(true);
                        return;
                    }
                }
                // Helper.IsStatusCode is shared state, read right after the service call. It is
                // cleared to false at the end of the try block.
                if (Helper.IsStatusCode)
                {
                    IsBusy = false;
                    // This is read before any navigation, so the choice to show the welcome guide
                    // reflects the stored state at the time of submit.
                    bool IsGuide = Preferences.Get(InnovativeResource.InnovativeResource
                                                   .IsGuideTour, false);
                    await Application.Current.MainPage.DisplayAlert
                                (InnovativeResource.InnovativeResource.AlertMessageHeader,
                                InnovativeResource.InnovativeResource
                                .AfterUpdateFirstTimeSetupMessageKey,
                                InnovativeResource.InnovativeResource.CancelButton)
                                .ConfigureAwait(true);
                    // The configuration is fetched again so the next page matches the account and
                    // vehicles after setup. The result is stored globally before the branch, so
                    // other pages see it even when Account is null.
                    GetConfigurationResponseModel getConfigurationResponseModel =
                                            await GetUserConfigurationService.
                                            GetUserConfiguration().ConfigureAwait(true);
                    ConstantsFiels.GetCongigurationList = getConfigurationResponseModel;
                    // With a null Account the user stays on this screen, and IsBusy has already
                    // been cleared.
                    if (getConfigurationResponseModel.Account != null)
                    {
                        // Dealership accounts always go to the vehicle chooser, whatever the
                        // vehicle count.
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
                            // One vehicle becomes the current vehicle. With none, the current
                            // vehicle is cleared, so the main page opens with no vehicle.
                            if (ConstantsFiels.GetCongigurationList
                                     .Vehicles.Count > 0)
                            {
                                ConstantsFiels.Currentvehicle =
                                 ConstantsFiels.GetCongigurationList.Vehicles[0];
                            }
                            else
                            {
                                ConstantsFiels.Currentvehicle = null;
                            }
                            Application.Current.MainPage = new MasterContainerPage();
                            // The guide popup is pushed only after the new main page has been set,
                            // so it shows on top of that page and only for users who have not yet
                            // seen the tour.
                            if (!IsGuide)
                            {
                                await PopupNavigation.Instance.PushAsync(new GuidePageWelcome(),
                                    true).ConfigureAwait(true);
                            }
                        }
                    }
                }
                else
                {
                    // On failure, the server's message from Helper.ErrorMessage is shown, and the
                    // user stays on this screen so they can try again.
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert
                               (InnovativeResource.InnovativeResource.AlertMessageHeader,
                                Helper.ErrorMessage,
                                InnovativeResource.InnovativeResource.CancelButton)
                                .ConfigureAwait(true);
                }
                // The flag is reset on both the success path and the error path. An exception
                // thrown before this line skips the reset.
                Helper.IsStatusCode = false;
            }
            catch (Exception ex)
            {
                // Clear IsBusy after logging, so a failed submit does not leave the busy indicator
                // running.
                HandleException.GlobalError(ex);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Call GetPendingVehicleList service
        /// </summary>
        public async Task GetPendingVehicleList()
        {
            try
            {
                // If the service returns null, reading PendingVehicles throws. The catch below
                // handles that, and the visibility flag keeps its earlier value.
                CompletesetupResponseModel pendingVehicleResponse =
                await GetPendingVehicleService.GetPendingVehicle().ConfigureAwait(true);
                // This replaces the whole collection instead of filling the old one, so the
                // setter's change notice is what refreshes the picker.
                PendingVehicleList = pendingVehicleResponse.PendingVehicles;
                // The picker is shown only when at least one pending device exists. A null or
                // empty list hides it, and OnContinueClick then does not require a selection.
                if (PendingVehicleList != null)
                {
                    if (PendingVehicleList.Count > 0)
                    {
                        IsVisiblePendingVehicle = true;
                    }
                    else
                    {
                        IsVisiblePendingVehicle = false;
                    }
                }
                else
                {
                    IsVisiblePendingVehicle = false;
                }

            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
    }
}
