/*
 * Edits the signed-in account's notification window and speed limit and lists its contacts, all
 * inside a popup. The constructor starts a configuration refresh and fills the bindable properties
 * from the configuration held in ConstantsFiels. The contact commands close this popup and open
 * AddUpdateContactPage, passing the chosen contact through a static property on
 * AddUpdateContactViewModel. OnUpdateAccountClick posts the edited values as multipart form data,
 * reads the outcome from Helper and, on success, reloads the shared configuration before closing
 * the popup. Each setter raises PropertyChanged so the bound view refreshes.
 */
using TorsaNor.InnovativeResource;
using TorsaNor.Models;
using TorsaNor.Services;
using TorsaNor.Utilities;
using TorsaNor.Views;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorsaNor.ViewModels
{
    public class AccountViewModel : BaseViewModel
    {
        #region Properties

        #region private member

        #region public member

        public TimeSpan? StartTime
        {
            get { return startTime; }
            set
            {
                startTime = value;
                OnPropertyChanged(nameof(StartTime));
            }
        }
        public TimeSpan? EndTime
        {
            get { return endTime; }
            set
            {
                endTime = value;
                OnPropertyChanged(nameof(EndTime));
            }
        }
        /// <summary>
        /// A positive limit hides the speed limit error; null, zero or a negative value leaves the
        /// error flag as it was.
        /// </summary>
        public int? SpeedLimit
        {
            get { return speedLimit; }
            set
            {
                speedLimit = value;
                if (speedLimit > 0)
                {
                    IsSpeedLimitErrorVisible = false;
                }
                OnPropertyChanged(nameof(SpeedLimit));
            }
        }
        /// <summary>
        /// Works like SpeedLimit: only a value above zero clears IsSpeedMultiplierErrorVisible.
        /// </summary>
        public double SpeedMultiplier
        {
            get { return speedMultiplier; }
            set
            {
                speedMultiplier = value;
                if (speedMultiplier > 0)
                {
                    IsSpeedMultiplierErrorVisible = false;
                }
                OnPropertyChanged(nameof(SpeedMultiplier));
            }
        }

        public string SpeedLimitError
        {
            get { return speedLimitError; }
            set
            {
                speedLimitError = value;

                OnPropertyChanged(nameof(SpeedLimitError));
            }
        }
        public string SpeedMultiplierError
        {
            get { return speedMultiplierError; }
            set
            {
                speedMultiplierError = value;

                OnPropertyChanged(nameof(SpeedMultiplierError));
            }
        }
        public bool IsSpeedLimitErrorVisible
        {
            get { return isSpeedLimitErrorVisible; }
            set
            {
                isSpeedLimitErrorVisible = value;

                OnPropertyChanged(nameof(IsSpeedLimitErrorVisible));
            }
        }

        public bool IsVisibleContact
        {
            get { return isVisibleContact; }
            set
            {
                isVisibleContact = value;

                OnPropertyChanged(nameof(IsVisibleContact));
            }
        }
        public bool IsSpeedMultiplierErrorVisible
        {
            get { return isSpeedMultiplierErrorVisible; }
            set
            {
                isSpeedMultiplierErrorVisible = value;

                OnPropertyChanged(nameof(IsSpeedMultiplierErrorVisible));
            }
        }
        /// <summary>
        /// Holds the collection taken from the shared configuration, so the Contact objects shown
        /// here are the same objects stored in ConstantsFiels.
        /// </summary>
        public ObservableCollection<Contact> ContactsList
        {
            get { return contactsList; }
            set
            {
                contactsList = value;
                OnPropertyChanged(nameof(ContactsList));
            }
        }
        #endregion
        #endregion
        #endregion

        #region Public 
        #region Commands Declaration
        private Command cmdForUpdateAccount;
        private Command cmdForCancel;
        private Command cmdForAddContact;
        /// <summary>
        /// Guards CommandForContactAdd against a second tap while its popup navigation is still
        /// being awaited.
        /// </summary>
        private bool isClickable = true;
        #endregion
        #endregion
        #region Constructor
        /// <summary>
        /// Every step sits in one try block, so a failure part way through leaves the properties
        /// set before it in place and the rest at their defaults.
        /// </summary>
        public AccountViewModel()
        {
            try
            {
                // The refresh is started without being awaited; the reads below take whatever
                // ConstantsFiels.GetCongigurationList holds when they run.
                GetUserConfigurationData().ConfigureAwait(true);
                if (ConstantsFiels.GetCongigurationList.Account != null)
                {
                    if (ConstantsFiels.GetCongigurationList.Account.NotificationsStartAt != null)
                    {
                        // Expects hours and minutes separated by a colon: "08:30" splits into
                        // ["08", "30"] and gives a TimeSpan of 8 h 30 min 0 s; a string with no
                        // colon throws, and the catch below handles it.
                        var startTimeSpan = ConstantsFiels.GetCongigurationList.Account.NotificationsStartAt.Split(':');
                        StartTime = new TimeSpan(Convert.ToInt32(startTimeSpan[0]), Convert.ToInt32(startTimeSpan[1]), 0);
                    }

                    if (ConstantsFiels.GetCongigurationList.Account.NotificationsEndAt != null)
                    {
                        var endTimeSpan = ConstantsFiels.GetCongigurationList.Account.NotificationsEndAt.Split(':');
                        EndTime = new TimeSpan(Convert.ToInt32(endTimeSpan[0]), Convert.ToInt32(endTimeSpan[1]), 0);
                    }
                    // With no stored limit, SpeedLimit stays null and its setter is never run.
                    if (ConstantsFiels.GetCongigurationList.Account.SpeedLimit.HasValue)
                    {
                        SpeedLimit = ConstantsFiels.GetCongigurationList.Account.SpeedLimit.Value;
                    }
                }
                if (ConstantsFiels.GetCongigurationList.Contacts != null)
                {
                    // The contacts section is shown only when the configuration carries a contacts
                    // collection, even an empty one.
                    IsVisibleContact = true;

                    ContactsList = ConstantsFiels.GetCongigurationList.Contacts;
                    // ToList copies the list only to call ForEach; each shared Contact gets its
                    // own Command, because cmdForUpdateContact builds a new one on every read.
                    ContactsList.ToList().ForEach(x => x.CommandForUpdateContact = cmdForUpdateContact);
                }
                else
                {
                    IsVisibleContact = false;
                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        #endregion
        #region Commands Implementation
        public Command CommandForUpdateAccount
        {
            get
            {
                return cmdForUpdateAccount ?? (cmdForUpdateAccount = new Command(async () => await OnUpdateAccountClick().ConfigureAwait(true)));
            }
        }

        public Command CommandForCancel
        {
            get
            {
                return cmdForCancel ?? (cmdForCancel = new Command(async () => await OnCancelClick().ConfigureAwait(true)));
            }
        }
        public Command CommandForContactAdd
        {
            get
            {
                // Closes this popup, clears the static contact selection and opens
                // AddUpdateContactPage with no contact attached.
                return cmdForAddContact ?? (cmdForAddContact = new Command(async () =>
                {
                    if (isClickable == true)
                    {
                        isClickable = false;
                        await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(true);
                        AddUpdateContactViewModel.CurrentContactDetail = null;
                        await PopupNavigation.Instance.PushAsync(new AddUpdateContactPage(), true).ConfigureAwait(true);
                        isClickable = true;
                    }
                }));
            }
        }
        /// <summary>
        /// No backing field: every read returns a fresh Command whose parameter is the contact to
        /// edit.
        /// </summary>
        public Command cmdForUpdateContact
        {
            get
            {
                return new Command(async (req) =>
                {
                    // The as cast turns any parameter that is not a Contact into null, the same
                    // value the add command stores.
                    AddUpdateContactViewModel.CurrentContactDetail = req as Contact;
                    await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(true);
                    await PopupNavigation.Instance.PushAsync(new AddUpdateContactPage(), true).ConfigureAwait(true);
                });
            }
        }
        #endregion
        #region Command Functions


        /// <summary>
        /// Pops whatever popup is on top of the Rg.Plugins stack; errors go to the global handler
        /// instead of the caller.
        /// </summary>
        public static async Task OnCancelClick()
        {
            try
            {
                await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        /// <summary>
        /// Sends the account changes only when Xamarin.Essentials reports internet access; offline,
        /// only an alert is shown.
        /// </summary>
        public async Task OnUpdateAccountClick()
        {
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    using var postData = new MultipartFormDataContent();
                    // TimeSpan text has the form hh:mm:ss, so 08:30 is sent as "08:30:00"; an
                    // empty nullable gives an empty string.
                    var fromTime = new StringContent(StartTime.ToString());
                    var ToTime = new StringContent(EndTime.ToString());
                    var accountId = new StringContent(Convert.ToString(ConstantsFiels.newAccountId, CultureInfo.InvariantCulture));
                    // With no speed limit the boxed null converts to an empty string, so the field
                    // is still posted.
                    var speed = new StringContent(Convert.ToString(SpeedLimit, CultureInfo.InvariantCulture));
                    // Form field names come from the resource class, so the server keys are set
                    // there, not in code.
                    postData.Add(ToTime, InnovativeResource.InnovativeResource.AccountUpdateNotificationsEndAt);
                    postData.Add(accountId, InnovativeResource.InnovativeResource.AccountUpdateId);
                    postData.Add(fromTime, InnovativeResource.InnovativeResource.AccountUpdateNotificationsStartAt);
                    postData.Add(speed, InnovativeResource.InnovativeResource.AccountSpeedLimitKey);
                    IsBusy = true;
                    // The service returns nothing that is read here; success and the error text
                    // are read from the static Helper members it leaves behind.
                    await UpdateAccountService.PutAccountUpdate(postData).ConfigureAwait(true);
                    IsBusy = false;
                    if (Helper.IsStatusCode)
                    {
                        // Reloads the configuration so other screens reading ConstantsFiels see
                        // the saved values.
                        ConstantsFiels.GetCongigurationList = await GetUserConfigurationService.GetUserConfiguration().ConfigureAwait(true);
                        await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.AfeterAccountUpdateMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                        // Closes the popup only after the user dismisses the success alert.
                        await OnCancelClick().ConfigureAwait(true);
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, Helper.ErrorMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.InternetConnetionHeader, InnovativeResource.InnovativeResource.InternetConnectionMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is NullReferenceException)
            {
                // Only InvalidOperationException and NullReferenceException are caught here, and
                // only they reset IsBusy; any other exception leaves the method.
                HandleException.GlobalError(ex);
                IsBusy = false;
            }
        }
        /// <summary>
        /// Replaces the shared configuration with a fresh copy from the service.
        /// </summary>
        public async Task GetUserConfigurationData()
        {
            try
            {
                // Offline, the configuration already in ConstantsFiels is kept unchanged.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    ConstantsFiels.GetCongigurationList = await GetUserConfigurationService.GetUserConfiguration().ConfigureAwait(true);
                }
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is NullReferenceException)
            {
                HandleException.GlobalError(ex);
            }
        }
        #endregion
        #region Private Members
        TimeSpan? startTime;
        TimeSpan? endTime;
        int? speedLimit;
        string speedLimitError;
        string speedMultiplierError;
        bool isSpeedLimitErrorVisible;
        bool isSpeedMultiplierErrorVisible;
        bool isVisibleContact;
        double speedMultiplier;
        ObservableCollection<Contact> contactsList;
        #endregion
    }
}
