/*
 * Takes an activation code typed into a popup and activates a new device with it.
 * OnActivateNewDeviceClick first checks that the code is not empty, then posts it as multipart
 * form data when the device is online. The outcome is read from the static Helper members the
 * service sets, and either a success alert followed by closing the popup or the server's error
 * text is shown. IsBusy is set before the request and reset on each path that ends after it,
 * including the catch.
 */
using TorsaNor.InnovativeResource;
using TorsaNor.Services;
using TorsaNor.Utilities;
using Rg.Plugins.Popup.Services;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorsaNor.ViewModels
{
    public class ActivateNewDeviceViewModel : BaseViewModel
    {
        #region Properties

        #region public member

        public string ActivationCode
        {
            get { return activationCode; }
            set
            {
                activationCode = value;
                OnPropertyChanged(nameof(ActivationCode));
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
        #endregion

        #region Public 
        #region Commands Declaration

        Command cmdForCancel;
        Command cmdForActivateNewDevice;
        #endregion
        #endregion
        #region Constructor
        public ActivateNewDeviceViewModel()
        {
        }
        #endregion
        #region Commands Implementation
        public Command CommandForCancel
        {
            get
            {
                return cmdForCancel ?? (cmdForCancel = new Command(async () => await OnCancelPopUpClick().ConfigureAwait(true)));
            }
        }


        public Command CommandForActivateNewDevice
        {
            get
            {
                return cmdForActivateNewDevice ?? (cmdForActivateNewDevice = new Command(async () => await OnActivateNewDeviceClick().ConfigureAwait(true)));
            }
        }
        #endregion
        #region Command Functions
        public static async Task OnCancelPopUpClick()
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
        public async Task OnActivateNewDeviceClick()
        {
            try
            {
                // A null or empty code stops here with a message and sends nothing;
                // whitespace-only text passes this check.
                if (string.IsNullOrEmpty(ActivationCode))
                {
                    ActivationCodeError = InnovativeResource.InnovativeResource.EnterActivationCodeRegistration;
                    IsActivationCodeErrorVisible = true;
                    return;
                }
                else
                {
                    // Hides an error left from an earlier empty submission before the request is
                    // made.
                    IsActivationCodeErrorVisible = false;
                    // IsBusy is raised before the connectivity check, so the offline branch must
                    // lower it again.
                    IsBusy = true;
                    using var postData = new MultipartFormDataContent();
                    // The code is sent exactly as typed, without trimming.
                    var DeviceCode = new StringContent(ActivationCode);
                    postData.Add(DeviceCode, InnovativeResource.InnovativeResource.ActivationCode);
                    // Offline, nothing is posted: the connectivity alert is all that is shown, and
                    // a result left in Helper by an earlier request is not read.
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {

                        await ActivateDeviceService.PostActivateDevice(postData).ConfigureAwait(true);
                    }
                    else
                    {
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.InternetConnetionHeader, InnovativeResource.InnovativeResource.InternetConnectionMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                        return;
                    }
                    // IsStatusCode and ErrorMessage are set by the service call above; this method
                    // only reads them.
                    if (Helper.IsStatusCode)
                    {
                        // Busy is cleared before each alert so the indicator does not stay up
                        // behind the dialog.
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.AfterDeviceActivationMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                        // Clears the entry before the popup closes, so this instance holds no code
                        // if it is shown again.
                        ActivationCode = string.Empty;
                        await OnCancelPopUpClick().ConfigureAwait(true);
                    }
                    else
                    {
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, Helper.ErrorMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the account update, every exception type is caught here, so IsBusy is
                // always reset on failure.
                HandleException.GlobalError(ex);
                IsBusy = false;
            }
        }
        #endregion
        #region Private Members
        string activationCode;
        string activationCodeError;
        bool isActivationCodeErrorVisible;
        #endregion
    }
}
