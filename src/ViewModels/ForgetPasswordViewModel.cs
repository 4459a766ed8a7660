/*
 * Validates the email a user enters for password recovery, posts it as multipart form data through
 * ForgotPasswordService and reports the outcome with alerts. The Email setter and OnContinueClick
 * share the error state: OnContinueClick sets EmailError and IsEmailErrorVisible when the address
 * is empty or malformed, and typing any text hides the label again. The outcome of the service
 * call is read from the shared static Helper.IsStatusCode, which is cleared after each attempt
 * that reaches the service. Success clears Email and makes LoginPage the main page. Cancel pushes
 * LoginPage modally on the Navigation field.
 */
using TorsaNor.Services;
using TorsaNor.Utilities;
using TorsaNor.Views;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorsaNor.ViewModels
{
    using InnovativeResource = TorsaNor.InnovativeResource.InnovativeResource;
    public class ForgetPasswordViewModel : BaseViewModel
    {
        #region Fields

        private string email;
        private string emailError;
        private bool isEmailErrorVisible;

        /// <summary>
        /// The navigation.
        /// </summary>
        internal Xamarin.Forms.INavigation Navigation;
        /// <summary>
        /// Created on the first read of CommandForContinue and CommandForCancel and then cached, so
        /// every binding gets the same command object.
        /// </summary>
        private Command cmdForContinue;
        private Command cmdForCancel;
        #endregion

        #region Constrcutor

        /// <summary>
        /// Initializes a new instance of the <see cref="ForgetPasswordViewModel"/> class.
        /// </summary>
        public ForgetPasswordViewModel()
        {

        }

        #endregion

        #region Properties
        public string Email
        {
            get
            {
                return email;
            }
            set
            {
                email = value;
                // Any non-empty text hides the error label but keeps its message. Setting an empty
                // string, as after a successful send, leaves the label as it was.
                if (email.Length > 0)
                {
                    IsEmailErrorVisible = false;
                }

                OnPropertyChanged(nameof(Email));
            }
        }

        public string EmailError
        {
            get
            {
                return emailError;
            }

            set
            {
                emailError = value;
                OnPropertyChanged(nameof(EmailError));
            }
        }

        public bool IsEmailErrorVisible
        {
            get
            {
                return isEmailErrorVisible;
            }

            set
            {
                isEmailErrorVisible = value;
                OnPropertyChanged(nameof(IsEmailErrorVisible));
            }
        }
        #endregion

        #region Command

        public Command CommandForContinue
        {
            get
            {
                // ConfigureAwait(true) keeps the continuation on the UI context, which the
                // property changes and alerts in OnContinueClick rely on.
                return cmdForContinue ?? (cmdForContinue = new Command(async () =>
                {
                    await OnContinueClick().ConfigureAwait(true);
                }));
            }
        }
        public Command CommandForCancel
        {
            get
            {
                return cmdForCancel ?? (cmdForCancel = new Command(async () =>
                {
                    await OnCancelClick().ConfigureAwait(true);

                }));
            }
        }

        #endregion

        #region Methods 

        /// <summary>
        /// Continue button handler.
        /// </summary>
        /// <returns>The continue click.</returns>
        public async Task OnContinueClick()
        {
            try
            {
                Regex validateEmailRegex = new Regex("^([\\w-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([\\w-]+\\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\\]?)$");
                if (string.IsNullOrEmpty(Email))
                {
                    EmailError = InnovativeResource.EnterEmailRegistration;
                    IsEmailErrorVisible = true;
                    return;
                }

                if (!validateEmailRegex.IsMatch(Email))
                {
                    EmailError = InnovativeResource.InvalidEmailId;
                    IsEmailErrorVisible = true;
                    return;
                }

                // Disposing the form content at the end of this block also disposes the parts
                // added to it. IsBusy is raised only once validation has passed.
                using (MultipartFormDataContent postData = new MultipartFormDataContent())
                {
                    IsBusy = true;
                    StringContent Forgetemail = new StringContent(Email);
                    postData.Add(Forgetemail, InnovativeResource.ForgotPasswordEmalText);
                    // With no network the service is not called and the attempt ends with the
                    // alert, so Helper.IsStatusCode, which still holds an earlier call's result, is
                    // not read.
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        await ForgotPasswordService.PostForgotPasswrd(postData).ConfigureAwait(true);
                    }
                    else
                    {
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert(InnovativeResource.InternetConnetionHeader, InnovativeResource.InternetConnectionMessage, InnovativeResource.CancelButton).ConfigureAwait(true);
                        return;
                    }

                    Forgetemail.Dispose();
                    IsBusy = false;
                }

                // The result is taken from the shared static flag, not from a value returned by
                // PostForgotPasswrd.
                if (Helper.IsStatusCode)
                {
                    Email = string.Empty;
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.AlertMessageHeader, InnovativeResource.ForgotPasswordOnMail, InnovativeResource.CancelButton).ConfigureAwait(true);
                    // Assigning MainPage replaces the navigation root, so the recovery page is not
                    // kept behind the login page.
                    Application.Current.MainPage = new LoginPage();
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.AlertMessageHeader, InnovativeResource.APIErrorMessage, InnovativeResource.CancelButton).ConfigureAwait(true);
                }

                // The flag is cleared after it is read here, so the next reader sees false unless
                // something sets it again.
                Helper.IsStatusCode = false;
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
                // The busy indicator is also turned off here, because an exception can skip both
                // of the normal places that clear it.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Cancel button handler.
        /// </summary>
        /// <returns>the cancel click.</returns>
        public async Task OnCancelClick()
        {
            try
            {
                // Navigation is a field that the code creating this view model has to assign
                // before cancel runs. Otherwise the push throws and only GlobalError receives the
                // exception.
                await Navigation.PushModalAsync(new LoginPage()).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        #endregion
    }
}
