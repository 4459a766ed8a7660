using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

using TorsaNor.InnovativeResource;
using TorsaNor.Services;
using TorsaNor.Utilities;
using Rg.Plugins.Popup.Services;

namespace TorsaNor.ViewModels
{
    /// <summary>
    /// View model for the feedback popup. It validates the message, posts it, reports the outcome
    /// and then closes the popup.
    /// </summary>
    public class FeedbackViewModel: BaseViewModel
    {
        #region Private Member 

        private string feedbackMessage;
        private string feedbackError;
        private bool isFeedbackErrorVisible;

        private Command comdForCancel;
        private Command cmdForSendFeedback;

        #endregion
        #region Constructor
        public FeedbackViewModel() { }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the feedback message.
        /// </summary>
        ///
        /// <value>
        /// The feedback message.
        /// </value>
        public string FeedbackMessage
        {
            get { return feedbackMessage; }
            set
            {
                feedbackMessage = value;
                // Setting null throws here, because Length is read without a null check. Typing
                // any character hides the error label, but clearing the text does not show it
                // again.
                if (feedbackMessage.Length > 0)
                {
                    IsFeedbackErrorVisible = false;
                }

                OnPropertyChanged("FeedbackMessage");
            }
        }

        /// <summary>
        /// Gets or sets the feedback error.
        /// </summary>
        ///
        /// <value>
        /// The feedback error.
        /// </value>
        public string FeedbackError
        {
            get { return feedbackError; }
            set
            {
                feedbackError = value;
                OnPropertyChanged("FeedbackError");
            }
        }

        /// <summary>
        /// Gets or sets the is feedback error visible.
        /// </summary>
        ///
        /// <value>
        /// The is feedback error visible.
        /// </value>
        public bool IsFeedbackErrorVisible
        {
            get { return isFeedbackErrorVisible; }
            set
            {
                isFeedbackErrorVisible = value;
                OnPropertyChanged("IsFeedbackErrorVisible");
            }
        }

        /// <summary>
        /// Gets the command for cancel.
        /// </summary>
        ///
        /// <value>
        /// The command for cancel.
        /// </value>
        public Command CommandForCancel
        {
            get
            {
                if (comdForCancel == null)
                {
                    // The command is created on first access, and the same instance is returned
                    // after that, so bindings always share one command.
                    comdForCancel = new Command(async () => await CacelPopUpClick().ConfigureAwait(true));
                }

                return comdForCancel;
            }
        }

        /// <summary>
        /// Gets the command for send feedback.
        /// </summary>
        ///
        /// <value>
        /// The command for send feedback.
        /// </value>
        public Command CommandForSendFeedback
        {
            get
            {
                if (cmdForSendFeedback == null)
                {
                    // ConfigureAwait(true) keeps the continuation on the UI context, so the
                    // property changes raised after the await happen on the UI thread.
                    cmdForSendFeedback = new Command(async () => await this.OnSendFeedbackClick().ConfigureAwait(true));
                }

                return cmdForSendFeedback;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Executes the cacel pop up click operation.
        /// </summary>
        ///
        /// <returns>
        /// A Task.
        /// </returns>
        public static async Task CacelPopUpClick()
        {
            try
            {
                // Remove popup.
                await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                // Failures are passed to the global handler and not rethrown, so a failed pop
                // never reaches the command that called it.
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Executes the send feedback click operation.
        /// </summary>
        public async Task OnSendFeedbackClick()
        {
            try
            {
                // Only NetworkAccess.Internet counts as connected. Local, constrained or unknown
                // access all lead to the offline alert.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // Null and empty text are both rejected before any request is built.
                    // Whitespace-only text still passes this check.
                    if (string.IsNullOrEmpty(FeedbackMessage))
                    {
                        // The error stays visible until the setter hides it when non-empty text
                        // arrives.
                        FeedbackError = InnovativeResource.InnovativeResource.FeedbackMessage;
                        this.IsFeedbackErrorVisible = true;
                        return;
                    }
                    else
                    {
                        // Start the activity indicator
                        IsBusy = true;
                        // Post the feedback text to the server as multipart form data
                        using (var postData = new MultipartFormDataContent())
                        {
                            // Send form text data to server
                            var messageContent = new StringContent(FeedbackMessage);
                            // The key comes from the resource file, so the server's field name
                            // depends on that resource value.
                            postData.Add(messageContent, InnovativeResource.InnovativeResource.ResetPasswordMessage);
                            // Post the feedback form to the server
                            await FeedbackService.PostFeedback(postData).ConfigureAwait(true);
                            // The part is disposed explicitly after the post completes. It is also
                            // released when the multipart container is disposed.
                            messageContent.Dispose();
                        }
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.InternetConnetionHeader,
                                                InnovativeResource.InnovativeResource.InternetConnectionMessage,
                                                InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                    // Nothing was sent, so the message and the popup stay for another try.
                    return;
                }
                // If the request succeeded
                if (Helper.IsStatusCode)
                {
                    ////// Stop The Activity Indicator 
                    IsBusy = false;
                    // Clear the feedback field
                    FeedbackMessage = string.Empty;

                    // Display a successful feedback message
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader,
                                                InnovativeResource.InnovativeResource.AfterFeedbackMessage,
                                                InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                    
                    // Close the PoPup View model screen
                    await CacelPopUpClick().ConfigureAwait(true);
                }
                else
                {
                    ////// Stop The Activity Indicator 
                    IsBusy = false;
                    // Display an Alert message with error message
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader,
                                                Helper.ErrorMessage,
                                                InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
                // The shared status flag is cleared after each attempt, so the next send starts
                // from false.
                Helper.IsStatusCode = false;
            }
            catch (Exception ex)
            {
                // Any exception, including a network failure during the post, ends here. In that
                // case IsBusy is not reset and the popup stays open.
                HandleException.GlobalError(ex);
            }
        }

        #endregion
    }
}
