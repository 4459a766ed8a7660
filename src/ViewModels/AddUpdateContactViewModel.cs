/*
 * Works in add or edit mode, chosen once in the constructor from CurrentContactDetail, which sets
 * the header and shows one of the save and update buttons. Both buttons run OnSaveContactClick. It
 * validates the three fields with IsContactValid and sends them as a three-part multipart form
 * through the add or update service. It then judges the outcome from the shared
 * Helper.IsStatusCode flag rather than the services' returned strings. On success the cached
 * configuration in ConstantsFiels is fetched again before OnCancelClick swaps back to the account
 * popup. Each field setter hides that field's error once it holds text.
 */
using TorsaNor.InnovativeResource;
using TorsaNor.Models;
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
    /// <summary>
    /// View model for the popup that adds an emergency contact, or edits the one handed over in
    /// CurrentContactDetail; it is opened from the account popup and returns to a fresh one.
    /// </summary>
    public class AddUpdateContactViewModel : BaseViewModel
    {
        /// <summary>
        /// Set by AccountViewModel before the page is created: null to add a contact, the row's
        /// contact to edit it.
        /// </summary>
        public static Contact CurrentContactDetail { get; set; }

        #region Properties

        #region public member

        /// <summary>
        /// Set only in the constructor, to "Add Contact" or "Update Contact".
        /// </summary>
        public string HeaderText
        {
            get { return headerText; }
            set
            {
                headerText = value;
                OnPropertyChanged(nameof(HeaderText));
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                // A contact from the server may have no value, so null must not throw here.
                if (!string.IsNullOrEmpty(name))
                {
                    IsNameErrorVisible = false;
                }
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Only a non-empty value hides the error; clearing the field leaves the error flag as it
        /// was.
        /// </summary>
        public string Email
        {
            get { return email; }
            set
            {
                email = value;
                if (!string.IsNullOrEmpty(email))
                {
                    IsEmailErrorVisible = false;
                }
                OnPropertyChanged(nameof(Email));
            }
        }

        /// <summary>
        /// Holds the raw text typed; IsContactValid requires exactly ten digits, with no spaces or
        /// signs.
        /// </summary>
        public string Phone
        {
            get { return phone; }
            set
            {
                phone = value;
                if (!string.IsNullOrEmpty(phone))
                {
                    IsPhoneErrorVisible = false;
                }
                OnPropertyChanged(nameof(Phone));
            }
        }

        /// <summary>
        /// IsContactValid only ever sets this to EnterName, just before the label is made visible.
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
        /// Holds either the missing-address or the invalid-address message, whichever check failed
        /// last.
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

        /// <summary>
        /// Receives one message whether the number is missing or malformed.
        /// </summary>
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
        /// Turned on only by IsContactValid, and turned off by the Name setter once text is
        /// entered.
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

        /// <summary>
        /// The constructor always sets this and IsVisibleUpdate to opposite values, so exactly one
        /// of the two buttons shows.
        /// </summary>
        public bool IsVisibleSave
        {
            get { return isVisibleSave; }
            set
            {
                isVisibleSave = value;

                OnPropertyChanged(nameof(IsVisibleSave));
            }
        }

        public bool IsVisibleUpdate
        {
            get { return isVisibleUpdate; }
            set
            {
                isVisibleUpdate = value;

                OnPropertyChanged(nameof(IsVisibleUpdate));
            }
        }
        #endregion
        #endregion

        #region Public 
        #region Commands Declaration

        /// <summary>
        /// Created on first read by the command properties below and then reused.
        /// </summary>
        Command cmdForCancel;
        Command cmdForAddNewContact;
        Command cmdForUpdateContact;
        #endregion
        #endregion
        #region Constructor
        /// <summary>
        /// In add mode Name, Email and Phone stay null, so saving with untouched fields stops at
        /// the name check.
        /// </summary>
        public AddUpdateContactViewModel()
        {
            try
            {
                // Kept here so a later change of the static cannot switch the contact being saved.
                contact = CurrentContactDetail;
                if (contact == null)
                {
                    HeaderText = "Add Contact";
                    IsVisibleSave = true;
                    IsVisibleUpdate = false;
                }
                else
                {
                    HeaderText = "Update Contact";
                    // Assigned through the properties so the entries are notified and show the
                    // stored values.
                    Name = contact.Name;
                    Email = contact.Email;
                    Phone = contact.Phone;
                    IsVisibleSave = false;
                    IsVisibleUpdate = true;
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so the popup still opens even if setup stops part way.
                HandleException.GlobalError(ex);
            }
        }
        #endregion
        #region Commands Implementation
        public Command CommandForCancel
        {
            get
            {
                // OnCancelClick catches its own exceptions, so nothing escapes the async lambda
                // the command runs.
                return cmdForCancel ?? (cmdForCancel = new Command(async () => await OnCancelClick().ConfigureAwait(true)));
            }
        }

        public Command CommandForAddNewContact
        {
            get
            {
                // Passing false sends the form to AddContactService as a new contact.
                return cmdForAddNewContact ?? (cmdForAddNewContact = new Command(async () => await OnSaveContactClick(false).ConfigureAwait(true)));
            }
        }

        public Command CommandForUpdateContact
        {
            get
            {
                // Passing true sends the update with contact.Id, which needs contact to be set. It
                // is set in edit mode, the only mode that shows this button.
                return cmdForUpdateContact ?? (cmdForUpdateContact = new Command(async () => await OnSaveContactClick(true).ConfigureAwait(true)));
            }
        }
        #endregion
        #region Command Functions
        /// <summary>
        /// The account popup was closed to open this one, so it is opened again, and its view
        /// model reads the contacts from the cached configuration.
        /// </summary>
        public static async Task OnCancelClick()
        {
            try
            {
                // This popup is removed first, so it is not left underneath the new account popup.
                await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(true);
                await PopupNavigation.Instance.PushAsync(new AccountPage(), true).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Checks the fields, then posts a new contact or puts the edited one; on success reloads
        /// the configuration so the reopened account popup lists the change.
        /// </summary>
        public async Task OnSaveContactClick(bool isUpdate)
        {
            try
            {
                // Validation runs before the connectivity check, so field errors show even when
                // offline.
                if (!IsContactValid())
                {
                    return;
                }
                // The offline branch never sets IsBusy, so it needs no reset.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    IsBusy = true;
                    // This is a using declaration, so the form and the parts added to it are
                    // disposed when this if block ends, after the alerts below.
                    using var postData = new MultipartFormDataContent();
                    // IsContactValid has already ensured all three values are non-empty, so none
                    // of these constructors receives null.
                    var contactName = new StringContent(Name);
                    var contactEmail = new StringContent(Email);
                    var contactPhone = new StringContent(Phone);
                    postData.Add(contactName, InnovativeResource.InnovativeResource.ContactNameKey);
                    postData.Add(contactEmail, InnovativeResource.InnovativeResource.ContactEmailKey);
                    postData.Add(contactPhone, InnovativeResource.InnovativeResource.ContactPhoneKey);
                    if (isUpdate)
                    {
                        await UpdateContactService.PutContactUpdate(postData, contact.Id).ConfigureAwait(true);
                    }
                    else
                    {
                        await AddContactService.PostContactAdd(postData).ConfigureAwait(true);
                    }
                    // The service results are ignored. Success is read from the static
                    // Helper.IsStatusCode right after the call, before the configuration request
                    // below makes another request.
                    if (Helper.IsStatusCode)
                    {
                        // IsBusy stays true through this second request, so the busy state covers
                        // both calls.
                        ConstantsFiels.GetCongigurationList = await GetUserConfigurationService.GetUserConfiguration().ConfigureAwait(true);
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.AfterContactSavedMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                        // Runs only after the alert is dismissed; it then closes this popup and
                        // reopens the account popup.
                        await OnCancelClick().ConfigureAwait(true);
                    }
                    else
                    {
                        // On failure the popup stays open with the entered values, so the user can
                        // try again.
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, Helper.ErrorMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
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
                // Reset here because an exception thrown after IsBusy was set would otherwise
                // leave it set.
                IsBusy = false;
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Shows the first failing field's error, in page order, and reports whether all passed.
        /// </summary>
        bool IsContactValid()
        {
            Regex validateEmailRegex = new Regex("^([\\w-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([\\w-]+\\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\\]?)$");
            // The numeric keyboard still offers signs and separators, so digits are checked, not
            // only the length.
            Regex validatePhoneRegex = new Regex("^[0-9]{10}$");
            // Each failed check returns at once, so a single attempt turns on at most one error
            // label.
            if (string.IsNullOrEmpty(Name))
            {
                NameError = InnovativeResource.InnovativeResource.EnterName;
                IsNameErrorVisible = true;
                return false;
            }
            // Empty and malformed addresses share the EmailError label but get different messages.
            if (string.IsNullOrEmpty(Email))
            {
                EmailError = InnovativeResource.InnovativeResource.EnterEmailRegistration;
                IsEmailErrorVisible = true;
                return false;
            }
            if (!validateEmailRegex.IsMatch(Email))
            {
                EmailError = InnovativeResource.InnovativeResource.InvalidEmailId;
                IsEmailErrorVisible = true;
                return false;
            }
            // Null or empty is tested first because Regex.IsMatch throws on null. 5551234567
            // passes, while 555-123-4567 or an eleven-digit number fails with the same message.
            if (string.IsNullOrEmpty(Phone) || !validatePhoneRegex.IsMatch(Phone))
            {
                PhoneError = InnovativeResource.InnovativeResource.EnterPhone;
                IsPhoneErrorVisible = true;
                return false;
            }
            return true;
        }
        #endregion
        #region Private Members
        /// <summary>
        /// Null in add mode; in edit mode, the contact whose Id is sent with the update.
        /// </summary>
        Contact contact;
        string headerText;
        string name;
        string email;
        string phone;
        string nameError;
        string emailError;
        string phoneError;
        bool isNameErrorVisible;
        bool isEmailErrorVisible;
        bool isPhoneErrorVisible;
        bool isVisibleSave;
        bool isVisibleUpdate;
        #endregion
    }
}
