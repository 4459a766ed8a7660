/*
 * Backs the app's main container and flyout menu. The constructor reads the loaded user
 * configuration in ConstantsFiels, picks which vehicle to show and publishes its id, device flags
 * and arm state back into ConstantsFiels, then sets the lock image and battery icon from those
 * values. The view binds to lazily built Commands that push Rg popup pages, swap the root page, or
 * call device services (locate, photo, SOS, strobe, arm or disarm) and report the outcome in an
 * alert. Most navigation commands share the isClickable flag to drop taps while a push is pending.
 * The static delegates hideFlyoutMenu and refreshMp must be assigned from outside before the
 * commands and methods that invoke them run. The device requests are judged by
 * Helper.IsStatusCode, which the locate, photo, SOS and strobe paths set back to false once read.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TorsaNor.Services;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

using TorsaNor.Models;
using TorsaNor.Views;
using TorsaNor.InnovativeResource;
using TorsaNor.Utilities;
using System.Timers;

namespace TorsaNor.ViewModels
{
    public class ContainerMainViewModel : BaseViewModel
    {

        #region Fields
        private string vehicleName;
        private string profile;
        private string dynamicDropDownImage;

        private string totalNotificationCount;

        private string batteryImage;

        private string batteryColor;

        private string vehicleBattery;
        /// <summary>
        /// Used by CommandForLogOut and OnLogOutCLick to show LoginPage modally. Nothing in this
        /// file assigns it, so the owner must set it before either of those runs.
        /// </summary>
        internal INavigation Navigation;

        /// <summary>
        /// Holds the configuration's own vehicle collection, not a copy, once the constructor has
        /// run. It is null when the configuration has no vehicle list.
        /// </summary>
        ObservableCollection<Vehicle> menuListItems;
        /// <summary>
        /// True while the inline vehicle drop-down is open; CommandOnLabel and OnVehicleSelected
        /// set it back to false.
        /// </summary>
        private bool isVehicleList;

        private bool isSettingsList;

        private bool isVehicleImage;

        /// <summary>
        /// The settings divider flags start in opposite states, and CommandForSettings keeps them
        /// opposite: IsVisibleLine false and IsSettingLineVisible true while the settings list is
        /// closed.
        /// </summary>
        private bool isVisibleLine = false;

        /// <summary>
        /// Stays false unless the constructor finds an account that is not a dealership.
        /// </summary>
        private bool isActivationCodeVisible= false;
        private bool isSettingLineVisible = false;

        /// <summary>
        /// Shows the unread badge; GetNotificationList sets it from the unread count.
        /// </summary>
        private bool isVisibleNotificationCount = false;


        /// <summary>
        /// Timeout for the busy state of a locate. OnLocateClick disposes the old one and builds a
        /// new one on every tap, and StopTimer stops it.
        /// </summary>
        private System.Timers.Timer timer;

        private System.Timers.Timer timer_else;
        private int countSeconds;
        /// <summary>
        /// Battery code from 0 to 5, which the constructor and OnVehicleSelected turn into an icon
        /// and a colour.
        /// </summary>
        private int vehiclebatteryLevel;
        /// <summary>
        /// Lock icon size: 55 wide by 45 high while armed, 45 by 45 while disarmed.
        /// </summary>
        private double lockHeight;
        
        private double lockWidth;

        /// <summary>
        /// Stamped with DateTime.Now each time a locate finishes; DateTime.MinValue until then.
        /// </summary>
        private DateTime lastLocateTime;

        /// <summary>
        /// Stamped by CommandForLocate on every tap, before the connectivity check, and compared
        /// with lastLocateTime in OnLocateClick.
        /// </summary>
        private DateTime locateTapTime;


        /// <summary>
        /// While armed the button shows the disarm image and text, so it always offers the action
        /// opposite to the current state.
        /// </summary>
        private string imageForArmDisarmText;

        private string imageForArmDisarm;


        public delegate void HideFlyoutMenu();

        public delegate void RefreshMpLocation(Models.Device device);

        /// <summary>
        /// Closes the flyout. It is called without a null check by the guide, profile,
        /// vehicle-list, more, activate, account and add-vehicle paths, so it must be assigned
        /// before any of them runs.
        /// </summary>
        internal static HideFlyoutMenu hideFlyoutMenu;

        /// <summary>
        /// Redraws the map for the given device. OnVehicleSelected calls it directly; OnLocateClick
        /// posts it to the main thread.
        /// </summary>
        internal static RefreshMpLocation refreshMp;
        #endregion

        #region Constructor
        /// <summary>
        /// Runs the start-up sequence: visibility defaults and the user name, choosing the vehicle
        /// to show from the configuration's list, starting the notification and arm-state requests,
        /// then choosing the lock and battery visuals from ConstantsFiels.
        /// </summary>
        public ContainerMainViewModel()
        {
            // A failure at any step goes to GlobalError and skips the remaining steps, so the
            // properties those steps set keep their defaults (null strings and false flags).
            try
            {
                // The vehicle picker image starts hidden and the settings divider starts shown;
                // the drop-down arrow starts pointing down.
                IsVehicleImage = false;
                IsSettingLineVisible = true;
                DynamicDropDownImage = InnovativeResource.InnovativeResource.DropdownKey;
         
                // Get User information
                if (ConstantsFiels.GetCongigurationList != null)
                {
                    // With no account the activation code entry keeps its default, hidden.
                    if (ConstantsFiels.GetCongigurationList.Account != null)
                    {
                        // Dealership accounts never see the activation code entry; every other
                        // account does.
                        if (ConstantsFiels.GetCongigurationList.Account.IsDealership)
                        {
                            IsActivationCodeVisible = false;
                        }
                        else
                        {
                            IsActivationCodeVisible = true;
                        }
                    }
                    if (ConstantsFiels.GetCongigurationList.User != null)
                    {
                        Profile = ConstantsFiels.GetCongigurationList.User.Name;
                    }
                }

                // Get user vehicle list
                MenuListItems = new ObservableCollection<Vehicle>();
                // Replaces the empty collection made just above, so the empty one survives only
                // when no configuration is loaded. The configuration's Vehicles may itself be
                // null, which skips the whole block below.
                if (ConstantsFiels.GetCongigurationList != null)
                {
                   MenuListItems = ConstantsFiels.GetCongigurationList.Vehicles;

                }
                
                // When the list is null, VehicleName and battery stay null and the globals are
                // left as they were.
                if (MenuListItems != null)
                {
                    // With no vehicles the name label shows the not-found message instead of a
                    // vehicle name.
                    if (MenuListItems.Count == 0)
                    {
                        VehicleName = InnovativeResource.InnovativeResource.VehicleNoFoundErrorMessage;
                    }
                    else if (MenuListItems.Count == 1)
                    {
                        // The loop runs exactly once. It copies the single vehicle into
                        // ConstantsFiels, which this class reads later: newVehicleId for
                        // GetVehicleDetail and OnLocateClick, CurrentdeviceHasCamera for photo and
                        // strobe, CurrentdeviceHasBattery for locate, and IsArmed for the lock
                        // image.
                        foreach (Vehicle item in MenuListItems)
                        {
                            VehicleName = item.FullName;
                            VehicleBattery = item.BatteryPercent;
                            VehicleBatteryLevel = item.BatteryLevel;
                            IsVehicleList = false;
                            ConstantsFiels.newVehicleId = item.Id;
                            ConstantsFiels.CurrentdeviceHasCamera = item.DeviceHasCamera;
                            ConstantsFiels.CurrentdeviceHasBattery = item.DeviceHasBattery;
                            ConstantsFiels.newVehicleName = VehicleName;
                            ConstantsFiels.newBatteryPercent = VehicleBattery;
                            ConstantsFiels.newBatteryLevel = VehicleBatteryLevel;
                            IsVehicleImage = false;
                            // A vehicle without a device leaves newDeviceId at whatever it held
                            // before.
                            if (item.DeviceId.HasValue)
                            {
                                ConstantsFiels.newDeviceId = item.DeviceId.Value;
                            }
                            ConstantsFiels.Currentvehicle = item;
                            // Taken from the configuration; GetVehicleDetail below may overwrite
                            // it later, once its request completes.
                            ConstantsFiels.IsArmed = item.IsArmed;
                        }
                    }

                    // With several vehicles nothing is chosen here. The display shows whatever
                    // name and battery values ConstantsFiels last held, and the picker image is
                    // shown so the user can choose.
                    if (MenuListItems.Count > 1)
                    {
                        VehicleName = ConstantsFiels.newVehicleName;
                        VehicleBattery = ConstantsFiels.newBatteryPercent;
                        VehicleBatteryLevel = ConstantsFiels.newBatteryLevel;
                        IsVehicleImage = true;
                    }
                    // Assigns the same collection back to the property, which raises the
                    // MenuListItems change notification once more.
                    MenuListItems = menuListItems;
                }

                // Started without awaiting, since a constructor cannot await. The badge properties
                // update whenever the request completes, and its own catch handles failures.
                GetNotificationList().ConfigureAwait(true);

                // Also not awaited, so the IsArmed check just below sees the configuration's
                // value (one vehicle) or the chosen vehicle's (several), not this request's.
                GetVehicleDetail(ConstantsFiels.newVehicleId).ConfigureAwait(true);
                // Armed shows the disarm icon at 55 by 45; disarmed shows the arm icon at 45 by
                // 45.
                if (ConstantsFiels.IsArmed)
                {
                    ImageForArmDisarm = InnovativeResource.InnovativeResource.DisArmImage;
                    ImageForArmDisarmText = InnovativeResource.InnovativeResource.DisArmText;
                    LockWidth = 55;
                    LockHeight = 45;
                }
                else
                {
                    ImageForArmDisarm = InnovativeResource.InnovativeResource.ArmImage;

                    ImageForArmDisarmText = InnovativeResource.InnovativeResource.ArmText;
                    LockWidth = 45;
                    LockHeight = 45;
                }
                // The codes run from full to empty: 1 full and 2 three quarters (green), 3 half
                // and 4 quarter (orange), 5 empty (red); 0 shows the empty icon in black. For
                // example, code 3 gives the half icon in orange. Any value outside 0 to 5 leaves
                // BatteryImage and BatteryColor null.
                if (ConstantsFiels.newBatteryLevel == 0)
                {
                    BatteryImage = InnovativeResource.InnovativeResource.BatteryEmpty;
                    BatteryColor = InnovativeResource.InnovativeResource.BatteryColorBlack;
                }
                if (ConstantsFiels.newBatteryLevel == 1)
                {
                    BatteryImage = InnovativeResource.InnovativeResource.BatteryFull;
                    BatteryColor = InnovativeResource.InnovativeResource.BatteryColorGreen;
                }
                if (ConstantsFiels.newBatteryLevel == 2)
                {
                    BatteryImage = InnovativeResource.InnovativeResource.BatteryThreeQuarters;
                    BatteryColor = InnovativeResource.InnovativeResource.BatteryColorGreen;
                }
                if (ConstantsFiels.newBatteryLevel == 3)
                {
                    BatteryImage = InnovativeResource.InnovativeResource.BatteryHalf;
                    BatteryColor = InnovativeResource.InnovativeResource.BatteryColorOrange;
                }
                if (ConstantsFiels.newBatteryLevel == 4)
                {
                    BatteryImage = InnovativeResource.InnovativeResource.BatteryQuarter;
                    BatteryColor = InnovativeResource.InnovativeResource.BatteryColorOrange;
                }
                if (ConstantsFiels.newBatteryLevel == 5)
                {
                    BatteryImage = InnovativeResource.InnovativeResource.BatteryEmpty;
                    BatteryColor = InnovativeResource.InnovativeResource.BatteryColorRed;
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
        /// Like every property below, the setter raises PropertyChanged on each assignment, even
        /// when the new value equals the old one.
        /// </summary>
        public bool IsVehicleList
        {
            get => isVehicleList;
            set
            {
                isVehicleList = value;
                OnPropertyChanged("IsVehicleList");
            }
        }
        public bool IsActivationCodeVisible
        {
            get => isActivationCodeVisible;
            set
            {
                isActivationCodeVisible = value;
                OnPropertyChanged("IsActivationCodeVisible");
            }
        }

        public bool IsSettingsList
        {
            get => isSettingsList;
            set
            {
                isSettingsList = value;
                OnPropertyChanged("IsSettingsList");
            }
        }

        /// <summary>
        /// Assigning a new collection notifies the binding; adding or removing items inside the
        /// collection is announced by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<Vehicle> MenuListItems
        {
            get { return menuListItems; }
            set
            {
                menuListItems = value;

                OnPropertyChanged("MenuListItems");
            }
        }

        /// <summary>
        /// Holds the not-found message rather than a name when the configuration has no vehicles.
        /// </summary>
        public string VehicleName
        {
            get => vehicleName;
            set
            {
                vehicleName = value;
                OnPropertyChanged("VehicleName");
            }
        }

        public string VehicleBattery
        {
            get => vehicleBattery;
            set
            {
                vehicleBattery = value;
                OnPropertyChanged("VehicleBattery");
            }
        }

        public string Profile
        {
            get => profile;
            set
            {
                profile = value;
                OnPropertyChanged("Profile");
            }
        }

        /// <summary>
        /// Set true by the constructor only with more than one vehicle; CommandOnLabel sets it
        /// false when exactly one vehicle is listed.
        /// </summary>
        public bool IsVehicleImage
        {
            get => isVehicleImage;
            set
            {
                isVehicleImage = value;
                OnPropertyChanged("IsVehicleImage");
            }
        }
        public bool IsSettingLineVisible
        {
            get => isSettingLineVisible;
            set
            {
                isSettingLineVisible = value;
                OnPropertyChanged("IsSettingLineVisible");
            }
        }
        public bool IsVisibleLine
        {
            get => isVisibleLine;
            set
            {
                isVisibleLine = value;
                OnPropertyChanged("IsVisibleLine");
            }
        }
        public string DynamicDropDownImage
        {
            get => dynamicDropDownImage;
            set
            {
                dynamicDropDownImage = value;
                OnPropertyChanged("DynamicDropDownImage");
            }
        }
        public string BatteryImage
        {
            get => batteryImage;
            set
            {
                batteryImage = value;
                OnPropertyChanged("BatteryImage");
            }
        }

        public string BatteryColor
        {
            get => batteryColor;
            set
            {
                batteryColor = value;
                OnPropertyChanged("BatteryColor");
            }
        }
        /// <summary>
        /// Kept in step with the icon only by OnVehicleSelected; the constructor picks its icon
        /// from ConstantsFiels.newBatteryLevel instead, which holds the same value there.
        /// </summary>
        public int VehicleBatteryLevel
        {
            get => vehiclebatteryLevel;
            set
            {
                vehiclebatteryLevel = value;
                OnPropertyChanged("VehicleBatteryLevel");
            }
        }

        public double LockHeight
        {
            get => lockHeight;
            set
            {
                lockHeight = value;
                OnPropertyChanged("LockHeight");
            }
        }

        public double LockWidth
        {
            get => lockWidth;
            set
            {
                lockWidth = value;
                OnPropertyChanged("LockWidth");
            }
        }

        public string ImageForArmDisarm
        {
            get => imageForArmDisarm;
            set
            {
                imageForArmDisarm = value;
                OnPropertyChanged("ImageForArmDisarm");
            }
        }
        public string ImageForArmDisarmText
        {
            get => imageForArmDisarmText;
            set
            {
                imageForArmDisarmText = value;
                OnPropertyChanged("ImageForArmDisarmText");
            }
        }


        public bool IsVisibleNotificationCount
        {
            get => isVisibleNotificationCount;
            set
            {
                isVisibleNotificationCount = value;
                OnPropertyChanged("IsVisibleNotificationCount");
            }
        }
        /// <summary>
        /// Either the unread count as text or "99+"; left at its last text when the badge is
        /// hidden.
        /// </summary>
        public string TotalNotificationCount
        {
            get => totalNotificationCount;
            set
            {
                totalNotificationCount = value;
                OnPropertyChanged("TotalNotificationCount");
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each command below is built on first read and the same instance is returned afterwards,
        /// so every binding shares one Command object.
        /// </summary>
        Command cmdForOpenWebsite;
        public Command CommandForOpenWebsite
        {

            get
            {
                if (cmdForOpenWebsite == null)
                    cmdForOpenWebsite = new Command(async () =>
                    {
                        await OpenBrowser().ConfigureAwait(true);
                    });
                return cmdForOpenWebsite;
            }

        }
        /// <summary>
        /// Sends the menu-margin message and closes the flyout before showing the guide. Unlike
        /// most commands here it does not check isClickable.
        /// </summary>
        Command cmdForGuideAgain;
        public Command CommandForGuideAgain
        {

            get
            {
                if (cmdForGuideAgain == null)
                    cmdForGuideAgain = new Command(async () =>
                    {
                        try
                        {
                            ContainerMainViewModel.UpdateHamburgerMenuMargin();
                            hideFlyoutMenu();
                            await PopupNavigation.Instance.PushAsync(new GuidePageWelcome(), true).ConfigureAwait(true);
                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                        }

                    });
                return cmdForGuideAgain;
            }

        }
        /// <summary>
        /// Shared tap guard: a guarded handler sets it false before awaiting a push and true after,
        /// so a second tap on any guarded command during that time is ignored.
        /// </summary>
        bool isClickable = true;
        public Command cmdForProfile;
        public Command CommandForProfile
        {

            get
            {
                if (cmdForProfile == null)
                    cmdForProfile = new Command(async () =>
                    {
                        // The margin message and flyout closing run before the push, so the menu
                        // is already gone when the profile popup appears.
                        if (isClickable)
                        {
                            try
                            {
                                ContainerMainViewModel.UpdateHamburgerMenuMargin();
                                isClickable = false;
                                hideFlyoutMenu();
                                await PopupNavigation.Instance.PushAsync(new ProfilePage(), true).ConfigureAwait(true);
                                isClickable = true;
                            }
                            catch (Exception ex)
                            {
                                HandleException.GlobalError(ex);
                            }
                        }
                    });
                return cmdForProfile;
            }

        }

        public Command CommandForMore { get; set; }

        /// <summary>
        /// With more than one vehicle, it replaces the whole app with the vehicle list page. With
        /// zero or one, it closes the inline list if it is open and resets the arrow. With exactly
        /// one vehicle it also hides the picker image; for example, one vehicle with the list
        /// closed only hides the image and sets the arrow to point down.
        /// </summary>
        Command cmdOnLabel;
        public Command CommandOnLabel
        {
            get
            {
                return cmdOnLabel ?? (cmdOnLabel = new Command(async () =>
                                                    {
                                                        // A null list makes the tap do nothing.
                                                        if (MenuListItems != null)
                                                        {
                                                            if (MenuListItems.Count > 1)
                                                            {
                                                                if (isClickable)
                                                                {
                                                                    UpdateHamburgerMenuMargin();
                                                                    isClickable = false;
                                                                    hideFlyoutMenu();
                                                                    // Setting MainPage swaps the root page, so the
                                                                    // flyout container is replaced rather than covered.
                                                                    Application.Current.MainPage = new NavigationPage(new VehicleListPage());
                                                                    // Nothing is awaited above, so the guard is released
                                                                    // as soon as the root page is set.
                                                                    isClickable = true;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (IsVehicleList)
                                                                {
                                                                    IsVehicleList = false;
                                                                    DynamicDropDownImage = InnovativeResource.InnovativeResource.DropdownKey;
                                                                }
                                                                else
                                                                {
                                                                    if (MenuListItems.Count > 1)
                                                                    {
                                                                        IsVehicleList = true;
                                                                        DynamicDropDownImage = InnovativeResource.InnovativeResource.DropupKey;
                                                                    }
                                                                }
                                                                if (MenuListItems.Count == 1)
                                                                {
                                                                    IsVehicleImage = false;
                                                                    DynamicDropDownImage = InnovativeResource.InnovativeResource.DropdownKey;
                                                                }
                                                            }
                                                        }
                                                    }));
            }
        }

        /// <summary>
        /// Toggles between two states: closed (list hidden, IsVisibleLine false,
        /// IsSettingLineVisible true) and open (list shown, IsVisibleLine true,
        /// IsSettingLineVisible false). For example, a first tap from start-up opens the list.
        /// </summary>
        Command cmdOnSettingLabel;
        public Command CommandForSettings
        {
            get
            {
                return cmdOnSettingLabel ?? (cmdOnSettingLabel = new Command(() =>
                {
                    if (IsSettingsList)
                    {
                        IsSettingsList = false;
                        IsVisibleLine = false;
                        IsSettingLineVisible = true;
                    }
                    else
                    {
                        IsSettingLineVisible = false;
                        IsSettingsList = true;
                        IsVisibleLine = true;
                    }
                }));
            }
        }

        Command cmdForLogOut;
        public Command CommandForLogOut
        {
            get
            {
                if (cmdForLogOut == null)
                    cmdForLogOut = new Command(async () =>
                    {
                        try
                        {
                            if (isClickable)
                            {
                                isClickable = false;
                                // The logged-out flag is written before the login page is pushed,
                                // so it is stored even if that push fails.
                                Preferences.Set(InnovativeResource.InnovativeResource.IsLoginKey, InnovativeResource.InnovativeResource.IsLoginFalse);
                                await Navigation.PushModalAsync(new LoginPage()).ConfigureAwait(true);
                                isClickable = true;
                            }

                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                        }

                    });
                return cmdForLogOut;
            }
        }

        Command cmdForMoreOptions;
        public Command CommandForMoreOption
        {
            get
            {
                if (cmdForMoreOptions == null)
                    cmdForMoreOptions = new Command(async () =>
                    {
                        try
                        {
                            if (isClickable)
                            {
                                UpdateHamburgerMenuMargin();
                                isClickable = false;
                                hideFlyoutMenu();
                                await PopupNavigation.Instance.PushAsync(new MorePage(), true).ConfigureAwait(true);
                                isClickable = true;
                            }

                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                        }

                    });
                return cmdForMoreOptions;
            }
        }

        Command cmdForNotification;
        /// <summary>
        /// Unlike the menu commands, it neither sends the margin message nor closes the flyout
        /// before showing the notifications popup.
        /// </summary>
        public Command CommandForNotifications
        {
            get
            {
                if (cmdForNotification == null)
                    cmdForNotification = new Command(async () =>
                    {
                        try
                        {
                            if (isClickable)
                            {
                                isClickable = false;
                                await PopupNavigation.Instance.PushAsync(new NotificationsPage(), true).ConfigureAwait(true);
                                isClickable = true;
                            }

                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                        }

                    });
                return cmdForNotification;
            }
        }

        Command cmdForActivateDevice;
        public Command CommandForActivateDevice
        {
            get
            {
                if (cmdForActivateDevice == null)
                    cmdForActivateDevice = new Command(async () =>
                    {
                        try
                        {
                            if (isClickable)
                            {
                                UpdateHamburgerMenuMargin();
                                isClickable = false;
                                hideFlyoutMenu();
                                await PopupNavigation.Instance.PushAsync(new ActivateNewDevicePage(), true).ConfigureAwait(true);
                                isClickable = true;
                            }

                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                        }

                    });
                return cmdForActivateDevice;
            }
        }


        Command cmdForVehicle;
        public Command CommandForVehicleInfo
        {
            get
            {
                if (cmdForVehicle == null)
                    cmdForVehicle = new Command(async () =>
                    {
                        if (isClickable)
                        {
                            try
                            {
                                isClickable = false;
                                // Configuration is reloaded first so the update page gets the
                                // vehicle's newest server data. The current vehicle is then found
                                // again by Id in the new list. If it is gone, FirstOrDefault gives
                                // null and no page opens.
                                ConstantsFiels.GetCongigurationList = await GetUserConfigurationService.GetUserConfiguration().ConfigureAwait(true);

                                // Reads the old Currentvehicle.Id inside the filter, so a current
                                // vehicle must already be set. A configuration without a Vehicles
                                // list throws here, and the catch below handles it.
                                ConstantsFiels.Currentvehicle = ConstantsFiels.GetCongigurationList.Vehicles.ToList().Where(s => s.Id == ConstantsFiels.Currentvehicle.Id).FirstOrDefault();
                                if (ConstantsFiels.Currentvehicle != null)
                                {
                                    await PopupNavigation.Instance.PushAsync(new VehicleUpdatePage(ConstantsFiels.Currentvehicle), true).ConfigureAwait(true);
                                }
                                isClickable = true;
                            }
                            catch (Exception ex)
                            {
                                HandleException.GlobalError(ex);
                                // Releases the guard again, so a failed reload does not block
                                // later taps.
                                isClickable = true;
                            }
                        }
                    });
                return cmdForVehicle;
            }
        }

        Command cmdForAccount;
        public Command CommandForAccount
        {
            get
            {
                if (cmdForAccount == null)
                    cmdForAccount = new Command(async () =>
                    {
                        if (isClickable)
                        {
                            try
                            {
                                UpdateHamburgerMenuMargin();
                                isClickable = false;
                                hideFlyoutMenu();
                                await PopupNavigation.Instance.PushAsync(new AccountPage(), true).ConfigureAwait(true);
                                isClickable = true;
                            }
                            catch (Exception ex)
                            {
                                HandleException.GlobalError(ex);
                            }
                        }
                    });
                return cmdForAccount;
            }
        }

        Command cmdForAddaVehicle;
        public Command CommandForAddaVehicle
        {
            get
            {
                if (cmdForAddaVehicle == null)
                    cmdForAddaVehicle = new Command(async () =>
                    {
                        if (isClickable)
                        {
                            try
                            {
                                UpdateHamburgerMenuMargin();
                                isClickable = false;
                                hideFlyoutMenu();
                                await PopupNavigation.Instance.PushAsync(new AddavehiclePage(), true).ConfigureAwait(true);
                                isClickable = true;
                            }
                            catch (Exception ex)
                            {
                                HandleException.GlobalError(ex);
                            }
                        }
                    });
                return cmdForAddaVehicle;
            }
        }

        Command cmdForArdDisarm;
        /// <summary>
        /// Not guarded by isClickable and has no catch of its own; OnArmDisarmClick handles its own
        /// failures.
        /// </summary>
        public Command CommandForArmDisarm
        {
            get
            {
                if (cmdForArdDisarm == null)
                    cmdForArdDisarm = new Command(async () =>
                    {
                        await OnArmDisarmClick().ConfigureAwait(true);
                    });
                return cmdForArdDisarm;
            }
        }

        Command cmdForLocate;
        public Command CommandForLocate
        {
            get
            {
                if (cmdForLocate == null)
                    cmdForLocate = new Command(async () =>
                    { 
                        try
                        {
                            // The tap time is taken before the connectivity check, so an offline
                            // tap still updates locateTapTime.
                            locateTapTime = DateTime.Now;
                            if (Connectivity.NetworkAccess==NetworkAccess.Internet)  
                            {
                                await OnLocateClick().ConfigureAwait(true);
                            }
                            else
                            {
                                // Offline taps only show the connection alert; no timer is started
                                // and IsBusy is not changed.
                                await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.InternetConnetionHeader, InnovativeResource.InnovativeResource.InternetConnectionMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                            }
                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                            // Clears the spinner, since a failure here may come after
                            // OnLocateClick has already set IsBusy.
                            IsBusy = false;
                        }

                    });
                return cmdForLocate;
            }
        }
        Command cmdForGallery;
        public Command CommandForGallery
        {
            get
            {
                if (cmdForGallery == null)
                    cmdForGallery = new Command(async () =>
                    {
                        if (isClickable)
                        {                            
                            try
                            {
                                isClickable = false;
                                await PopupNavigation.Instance.PushAsync(new GalleryPage(), true).ConfigureAwait(true);
                                isClickable = true;
                            }
                            catch (Exception ex)
                            {
                                HandleException.GlobalError(ex);
                            }                            
                        }
                    });
                return cmdForGallery;
            }
        }
        
        Command cmdForCapturePhoto;
        public Command CommandForCapturePhoto
        {
            get
            {
                if (cmdForCapturePhoto == null)
                    cmdForCapturePhoto = new Command(async () =>
                    {
                        try
                        {
                            // Needs both a connection and a camera on the current device; the
                            // offline alert takes priority over the camera alert.
                            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                            {
                                if (ConstantsFiels.CurrentdeviceHasCamera)
                                {
                                    await OnCapturephotoClick().ConfigureAwait(true);
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.DeviceHasCameraKey, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                                }
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.InternetConnetionHeader, InnovativeResource.InnovativeResource.InternetConnectionMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                            }
                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                            IsBusy = false;
                        }
                    });
                return cmdForCapturePhoto;
            }
        }

        Command cmdForTrips;
        public Command CommandForTrips
        {
            get
            {
                if (cmdForTrips == null)
                    cmdForTrips = new Command(async () =>
                    {
                        if (isClickable)
                        {
                            try
                            {
                                isClickable = false;
                                await PopupNavigation.Instance.PushAsync(new TripsPage(), true).ConfigureAwait(true);
                                isClickable = true;
                            }
                            catch (Exception ex)
                            {
                                HandleException.GlobalError(ex);
                            }                           
                        }
                    });
                return cmdForTrips;
            }
        }

        Command cmdForSos;
        public Command CommandForSos
        {
            get
            {
                if (cmdForSos == null)
                    cmdForSos = new Command(async () =>
                    {
                        try
                        {
                            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                            {
                                // Reads the configuration's User directly, so the configuration
                                // and its user must be loaded; otherwise the exception goes to the
                                // catch below.
                                if (ConstantsFiels.GetCongigurationList.User.CanSos)
                                {
                                    await OnSOSClick().ConfigureAwait(true);
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.UserHasNoSos, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                                }
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.InternetConnetionHeader, InnovativeResource.InnovativeResource.InternetConnectionMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                            }
                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                            IsBusy = false;
                        }
                    });
                return cmdForSos;
            }
        }

        

        Command cmdForLightStrobe;
        public Command CommandForLightStrobe
        {
            get
            {
                if (cmdForLightStrobe == null)
                    cmdForLightStrobe = new Command(async () =>
                    {
                        try
                        {
                            if (Connectivity.NetworkAccess==NetworkAccess.Internet)
                            {
                                // Gated on the camera flag and shows the same no-camera alert as
                                // CommandForCapturePhoto.
                                if (ConstantsFiels.CurrentdeviceHasCamera)
                                {
                                    await OnLightStrobeClick().ConfigureAwait(true);
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.DeviceHasCameraKey, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                                }
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.InternetConnetionHeader, InnovativeResource.InnovativeResource.InternetConnectionMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                            }
                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                            IsBusy = false;
                        }
                    });
                return cmdForLightStrobe;
            }
        }

        Command cmdForServices;
        public Command CommandForServices
        {
            get
            {
                if (cmdForServices == null)
                    cmdForServices = new Command(async () =>
                    {
                        try
                        {
                            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                            {
                                // The browser opens only when the current vehicle has a dealership
                                // service address; otherwise nothing happens.
                                await OpenDelarWebsiteBrowser().ConfigureAwait(true);
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.InternetConnetionHeader, InnovativeResource.InnovativeResource.InternetConnectionMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                            }
                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                        }
                    });
                return cmdForServices;
            }
        }

        /// <summary>
        /// Opens a fixed portal address in the platform's preferred browser; any failure goes to
        /// GlobalError.
        /// </summary>
        public static async Task OpenBrowser()
        {
            try
            {
                Uri uri = new Uri("https://tracker-portal.example");
                await Xamarin.Essentials.Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        /// <summary>
        /// Same guarded push of MorePage as CommandForMoreOption, but without the margin message or
        /// closing the flyout.
        /// </summary>
        public async Task OnMoreClick()
        {
            try
            {
                if (isClickable)
                {
                    isClickable = false;
                    await PopupNavigation.Instance.PushAsync(new MorePage(), true).ConfigureAwait(true);
                    isClickable = true;
                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        /// <summary>
        /// Declared async void, so callers cannot await it or see its failures; the catch below is
        /// the only handler. Unlike CommandForLogOut it does not write the logged-out flag.
        /// </summary>
        public async void OnLogOutCLick()
        {
            try
            {
                if (isClickable)
                {
                    isClickable = false;
                    await Navigation.PushModalAsync(new LoginPage()).ConfigureAwait(true);
                    isClickable = true;
                }

            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        public async Task OnNotificationsClick()
        {
            try
            {
                if (isClickable)
                {
                    isClickable = false;
                    await PopupNavigation.Instance.PushAsync(new NotificationsPage(), true).ConfigureAwait(true);
                    isClickable = true;
                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        public async Task OnActivateDeviceClick()
        {
            try
            {
                if (isClickable)
                {
                    isClickable = false;
                    await PopupNavigation.Instance.PushAsync(new ActivateNewDevicePage(), true).ConfigureAwait(true);
                    isClickable = true;
                }

            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        public async Task OnAccountClick()
        {
            try
            {
                if (isClickable)
                {
                    isClickable = false;
                    await PopupNavigation.Instance.PushAsync(new AccountPage(), true).ConfigureAwait(true);
                    isClickable = true;
                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Makes the given vehicle current. It updates the display and ConstantsFiels, reads its
        /// arm state, fetches the latest location and redraws the map, then reads the arm state
        /// again to choose the lock image. A null vehicle does nothing.
        /// </summary>
        public async Task OnVehicleSelected(Vehicle vehicle)
        {
            try
            {
                if (vehicle != null)
                {
                    ConstantsFiels.Currentvehicle = vehicle;
                    DynamicDropDownImage = InnovativeResource.InnovativeResource.DropdownKey;
                    if (vehicle != null)
                    {
                        VehicleName = vehicle.FullName;
                        VehicleBattery = vehicle.BatteryPercent;
                        VehicleBatteryLevel = vehicle.BatteryLevel;
                        IsVehicleList = false;
                        // Only the id, device id and device flags are published here;
                        // ConstantsFiels.newVehicleName and the battery globals keep their earlier
                        // values.
                        ConstantsFiels.newVehicleId = vehicle.Id;

                        if (vehicle.DeviceId.HasValue)
                        {
                            ConstantsFiels.newDeviceId = vehicle.DeviceId.Value;
                        }

                        ConstantsFiels.CurrentdeviceHasCamera = vehicle.DeviceHasCamera;
                        ConstantsFiels.CurrentdeviceHasBattery = vehicle.DeviceHasBattery;
                        // Awaited without ConfigureAwait. The arm state is fetched here and again
                        // after the location step, and the later result is what drives the lock
                        // image.
                        var vehicleResponse = await GetVehicleServices.GetVehicleDetail(vehicle.Id);
                        ConstantsFiels.IsArmed = vehicleResponse.Vehicle.IsArmed;

                        
                        // Same code-to-icon mapping as the constructor, read from
                        // VehicleBatteryLevel; for example, 4 gives the quarter icon in orange,
                        // and a code outside 0 to 5 keeps the previous vehicle's icon.
                        if (VehicleBatteryLevel == 1)
                        {
                            BatteryImage = InnovativeResource.InnovativeResource.BatteryFull;
                            BatteryColor = InnovativeResource.InnovativeResource.BatteryColorGreen;
                        }
                        if (VehicleBatteryLevel == 2)
                        {
                            BatteryImage = InnovativeResource.InnovativeResource.BatteryThreeQuarters;
                            BatteryColor = InnovativeResource.InnovativeResource.BatteryColorGreen;
                        }
                        if (VehicleBatteryLevel == 3)
                        {
                            BatteryImage = InnovativeResource.InnovativeResource.BatteryHalf;
                            BatteryColor = InnovativeResource.InnovativeResource.BatteryColorOrange;
                        }
                        if (VehicleBatteryLevel == 4)
                        {
                            BatteryImage = InnovativeResource.InnovativeResource.BatteryQuarter;
                            BatteryColor = InnovativeResource.InnovativeResource.BatteryColorOrange;
                        }
                        if (VehicleBatteryLevel == 5)
                        {
                            BatteryImage = InnovativeResource.InnovativeResource.BatteryEmpty;
                            BatteryColor = InnovativeResource.InnovativeResource.BatteryColorRed;
                        }
                        if (VehicleBatteryLevel == 0)
                        {
                            BatteryImage = InnovativeResource.InnovativeResource.BatteryEmpty;
                            BatteryColor = InnovativeResource.InnovativeResource.BatteryColorBlack;
                        }

                        IsBusy = true;
                        var getLocationResult = await GetLocationService.GetLocation();
                        
                        // Storing OldReceivedAt here gives OnLocateClick's polling loop the
                        // baseline it compares against to detect a newer fix.
                        if (getLocationResult.Device != null)
                        {
                            ConstantsFiels.OldLatitude = getLocationResult.Device.Latitude;
                            ConstantsFiels.OldLongitude = getLocationResult.Device.Longitude;
                            ConstantsFiels.OldReceivedAt = getLocationResult.Device.ReceivedAt;
                            ConstantsFiels.OldReceivedAtPrecise = getLocationResult.Device.ReceivedAtPrecise;
                        }
                        // The spinner covers only the location request, not the arm-state request
                        // that follows.
                        IsBusy = false;
                        
                        // Helper.IsStatusCode is read as the success flag of the last request and
                        // cleared just after, so a later check does not see this request's
                        // success.
                        if (Helper.IsStatusCode)
                        {
                            refreshMp(getLocationResult.Device);
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, Helper.ErrorMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                        }
                        Helper.IsStatusCode = false;

                        await GetVehicleDetail(ConstantsFiels.newVehicleId).ConfigureAwait(true);
                        if (ConstantsFiels.IsArmed)
                        {
                            ImageForArmDisarm = InnovativeResource.InnovativeResource.DisArmImage;
                            ImageForArmDisarmText = InnovativeResource.InnovativeResource.DisArmText;
                            LockWidth = 55;
                            LockHeight = 45;
                        }
                        else
                        {
                            ImageForArmDisarm = InnovativeResource.InnovativeResource.ArmImage;

                            ImageForArmDisarmText = InnovativeResource.InnovativeResource.ArmText;
                            LockWidth = 45;
                            LockHeight = 45;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Broadcasts the set-menu-margin message through MessagingCenter, with the string sender
        /// DefaultValue; any subscriber to that key and sender type receives it. The menu commands
        /// send it just before closing the flyout.
        /// </summary>
        public static void UpdateHamburgerMenuMargin()
        {
            try
            {
                MessagingCenter.Send<string>(InnovativeResource.InnovativeResource.DefaultValue, InnovativeResource.InnovativeResource.SetMenuMarginKey);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        /// <summary>
        /// Does nothing when there is no current vehicle or it has no service address. An address
        /// that is not a valid absolute URI makes the Uri constructor throw, and the catch handles
        /// it.
        /// </summary>
        public static async Task OpenDelarWebsiteBrowser()
        {
            try
            {
                if (ConstantsFiels.Currentvehicle !=null && ConstantsFiels.Currentvehicle.DealershipServiceWebsite!=null)
                {
                    Uri uri = new Uri(ConstantsFiels.Currentvehicle.DealershipServiceWebsite);
                    await Xamarin.Essentials.Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Refreshes the map with the vehicle's latest position while IsBusy shows the spinner. The
        /// timer ends the busy state on its own: 5 s when a repeat tap comes in the same minute or
        /// the device has a battery, otherwise 60 s. Both lastLocateTime and locateTapTime are cut
        /// to whole minutes, so a tap at 10:42:05 after a locate finished at 10:42:59 counts as the
        /// same minute and returns at once without asking the server again.
        /// </summary>
        public async Task OnLocateClick()
        {
            try
            {
                // Dropping the seconds makes any two times within one calendar minute compare
                // equal.
                DateTime lastLocateMinute = new DateTime(lastLocateTime.Year, lastLocateTime.Month, lastLocateTime.Day, lastLocateTime.Hour, lastLocateTime.Minute, 0);
                DateTime locateTapMinute = new DateTime(locateTapTime.Year, locateTapTime.Month, locateTapTime.Day, locateTapTime.Hour, locateTapTime.Minute, 0);


                // True only when the last finished locate and this tap fall in the same calendar
                // minute. Before any locate has finished, lastLocateTime is still DateTime.MinValue, so
                // the first tap is never treated as a repeat.
                bool isSameMinute = lastLocateMinute == locateTapMinute ? true : false;
                // Set before any request, so the spinner shows from the tap; StopTimer or the
                // timer's Elapsed clears it.
                IsBusy = true;
                // A new timer is made on every tap. The one from an earlier tap is released
                // first, so it can no longer call StopTimer.
                timer?.Dispose();
                // The interval is 5000 ms for a repeat tap or a battery device, and 60000 ms for a
                // first tap on a device without a battery. AutoReset stays true, so the timer
                // repeats until StopTimer stops it.
                timer = new System.Timers.Timer()
                {
                    Interval = isSameMinute || ConstantsFiels.CurrentdeviceHasBattery ? 5000 : 60000,
                    Enabled = true
                };
                // System.Timers.Timer raises Elapsed on a thread-pool thread, so IsBusy can be
                // cleared off the UI thread.
                timer.Elapsed += OnLocateClickTimedOut;

                if (isSameMinute)
                {
                    // A repeat tap sends no request and leaves the spinner up until the 5 s timer
                    // fires.
                    return;
                }


                // A battery device is read once with no locate command sent; the result is shown
                // whether or not the position is new.
                if (ConstantsFiels.CurrentdeviceHasBattery)
                {
                    var location = await GetLocationService.GetLocation().ConfigureAwait(true);


                    // The map redraw is posted to the main thread, since a continuation may resume
                    // elsewhere.
                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        refreshMp(location.Device);
                    });
                    lastLocateTime = DateTime.Now;
                    // The detail request is not awaited, so the two battery properties below take
                    // whatever ConstantsFiels holds at this moment.
                    var vehicleResponse = GetVehicleServices.GetVehicleDetail(ConstantsFiels.newVehicleId).ConfigureAwait(true);

                    VehicleBattery = ConstantsFiels.newBatteryPercent;
                    VehicleBatteryLevel = ConstantsFiels.newBatteryLevel;
                    // Returns without StopTimer, so the spinner ends when the 5 s timer fires.
                    // lastLocateTime is already set, so another tap in the same minute is a
                    // repeat.
                    return;
                }
                else
                {
                    // A device without a battery is first told to locate itself; the loop then
                    // polls until a fix newer than OldReceivedAt arrives.
                    await LocatedeviceService.PutLocateDevice().ConfigureAwait(true);

                    bool locating = true;

                    while (locating)
                    {
                        var location = await GetLocationService.GetLocation().ConfigureAwait(true);

                        // Keeps polling only while the fix timestamp is unchanged and the spinner
                        // is still up. When the 60 s timer clears IsBusy first, the next pass
                        // leaves the loop through the else branch and redraws the map with the
                        // unchanged position. With a new fix on the third read, the map updates
                        // after about 10 s of delays.
                        locating = (ConstantsFiels.OldReceivedAt == location.Device.ReceivedAt);
                        locating &= IsBusy;

                        if (locating)
                        {
                            // Waits 5 s between reads, so a 60 s timeout allows about a dozen
                            // reads.
                            await Task.Delay(5000).ConfigureAwait(true);
                        }
                        else
                        {

                            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                            {
                                refreshMp(location.Device);
                            });
                            // Storing the new timestamp makes the next locate wait for a fix newer
                            // than this one.
                            ConstantsFiels.OldReceivedAt = location.Device.ReceivedAt;
                            ConstantsFiels.OldReceivedAtPrecise = location.Device.ReceivedAtPrecise;
                            lastLocateTime = DateTime.Now;
                            var vehicleResponse = GetVehicleServices.GetVehicleDetail(ConstantsFiels.newVehicleId).ConfigureAwait(true);
                            VehicleBattery = ConstantsFiels.newBatteryPercent;
                            VehicleBatteryLevel = ConstantsFiels.newBatteryLevel;
                        }
                    }
                }

                // Ends the busy state as soon as the loop finishes, instead of waiting for the 60
                // s timer.
                StopTimer();
            }
            catch (Exception ex)
            {
                // Also clears the spinner on failure; timer is already set by then, except when an
                // earlier tap left none.
                StopTimer();
                HandleException.GlobalError(ex);
            }
        }

        private void OnLocateClickTimedOut(object sender, ElapsedEventArgs e)
        {
            StopTimer();
        }

        /// <summary>
        /// Stops the timer without disposing it; the next locate tap disposes it. timer must be
        /// non-null, which holds once OnLocateClick has created it.
        /// </summary>
        private void StopTimer()
        {
            timer.Stop();
            IsBusy = false;
        }

        /// <summary>
        /// Static and unguarded: each call pushes another gallery popup.
        /// </summary>
        public static async Task OnGalleryClick()
        {
            try
            {
                await PopupNavigation.Instance.PushAsync(new GalleryPage(), true).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }


        public static async Task OnTripsClick()
        {
            try
            {
                await PopupNavigation.Instance.PushAsync(new TripsPage(), true).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Sends the photo request with the spinner showing, then shows either the success text or
        /// Helper.ErrorMessage, and clears the status flag for the next request.
        /// </summary>
        public async Task OnCapturephotoClick()
        {
            try
            {
                IsBusy = true;
                await CapturephotoService.PutCapturephoto().ConfigureAwait(true);
                 
                IsBusy = false;
                if (Helper.IsStatusCode)
                {
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.AfterCapturePhoteMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
                else
                {
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, Helper.ErrorMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
                Helper.IsStatusCode = false;
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same request pattern as OnCapturephotoClick, for the SOS request and its confirmation
        /// text.
        /// </summary>
        public async Task OnSOSClick()
        {
            try
            {
                IsBusy = true;
                await SosService.PutSOS().ConfigureAwait(true);

                IsBusy = false;
                if (Helper.IsStatusCode)
                {
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.AfterSosSendtMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, Helper.ErrorMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
                Helper.IsStatusCode = false;
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
                IsBusy = false;
            }
        }
        /// <summary>
        /// Same request pattern as OnCapturephotoClick, for the strobe light request.
        /// </summary>
        public async Task OnLightStrobeClick()
        {
            try
            {
                IsBusy = true;
                await StrobelightService.PutStrobelight().ConfigureAwait(true);

                IsBusy = false;
                if (Helper.IsStatusCode)
                {
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.AfterLightStrobeMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, Helper.ErrorMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
                Helper.IsStatusCode = false;
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
                IsBusy = false;
            }
        }
        /// <summary>
        /// Sends disarm when ConstantsFiels.IsArmed is true and arm when it is false. On success it
        /// reads the state back from the server and builds the lock image and message from that
        /// result. For example, a successful arm read back as armed shows the disarm icon at 55 by
        /// 45 and the armed message.
        /// </summary>
        public async Task OnArmDisarmClick()
        {
            try
            {
                IsBusy = true;
                if (ConstantsFiels.IsArmed)
                {
                    await DisarmadeviceService.PutDisarmDevice().ConfigureAwait(true);
                    IsBusy = false;

                }
                else
                {
                    await ArmadeviceService.PutArmDevice().ConfigureAwait(true);
                    IsBusy = false;
                }

                // Filled only on the success path, where the message matches the state read back
                // rather than the command that was sent.
                string message = string.Empty;
                if (Helper.IsStatusCode)
                {
                    await GetVehicleDetail(ConstantsFiels.newVehicleId).ConfigureAwait(true);
                    if (ConstantsFiels.IsArmed)
                    {
                        ImageForArmDisarm = InnovativeResource.InnovativeResource.DisArmImage;
                        ImageForArmDisarmText = InnovativeResource.InnovativeResource.DisArmText;
                        LockWidth = 55;
                        LockHeight = 45;
                        message = InnovativeResource.InnovativeResource.AfterDeviceArmMessage;
                    }
                    else
                    {
                        ImageForArmDisarm = InnovativeResource.InnovativeResource.ArmImage;

                        ImageForArmDisarmText = InnovativeResource.InnovativeResource.ArmText;
                        message = InnovativeResource.InnovativeResource.AfterDeviceDisArmMessage;
                        LockWidth = 45;
                        LockHeight = 45;
                    }
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, message, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
                else
                {
                    IsBusy = false;
                    // A failure shows the generic API error text, not Helper.ErrorMessage.
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.APIErrorMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
                IsBusy = false;
            }
        }


        /// <summary>
        /// Changes only ConstantsFiels.IsArmed. If the request fails, the flag keeps its previous
        /// value and the error goes to GlobalError.
        /// </summary>
        public static async Task GetVehicleDetail(int vehicleId)
        {
            try
            {
                var vehicleResponse = await GetVehicleServices.GetVehicleDetail(vehicleId).ConfigureAwait(true);
                ConstantsFiels.IsArmed = vehicleResponse.Vehicle.IsArmed;
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Counts notifications whose IsRead is false. For example, 0 hides the badge, 7 shows "7"
        /// and 150 shows "99+". A missing Notifications list throws and lands in the catch, which
        /// leaves the badge unchanged.
        /// </summary>
        public async Task GetNotificationList()
        {
            try
            {
                var notificationResponse = await GetNotificationService.GetNotification().ConfigureAwait(true);
                int unreadCount = notificationResponse.Notifications.Where(x => !x.IsRead).Count();
                if (unreadCount > 0)
                {
                    IsVisibleNotificationCount = true;
                    if (unreadCount > 99)
                    {
                        TotalNotificationCount = "99+";
                    }
                    else
                    {
                        TotalNotificationCount = unreadCount.ToString();
                    }
                }
                else
                {
                    IsVisibleNotificationCount = false;
                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Replaces the root page with a new MasterContainerPage. It awaits nothing, so it runs
        /// synchronously despite being async void.
        /// </summary>
        public async void ReloadPage()
        {
            try
            {
                Application.Current.MainPage = new MasterContainerPage();
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        #endregion
    }
}
