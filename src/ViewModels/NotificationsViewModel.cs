/*
 * Loads the user's notifications into a bound collection, colours each item by read state, and
 * records the ids of unread ones in the shared static ConstantsFiels.NotificationIdList. Tapping
 * an item sets NotificationMessage and shows an inline message panel controlled by
 * IsVisibleMessage; a separate command hides it again. The cancel command closes the popup and
 * then ReadNotification posts each recorded id to UpdateNotificationService, one multipart request
 * per id. The static id list is the only link between loading and marking as read, so
 * ReadNotification sends whatever ids the most recent load stored.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TorsaNor.InnovativeResource;
using TorsaNor.Models;
using TorsaNor.Services;
using TorsaNor.Utilities;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorsaNor.ViewModels {
    public class NotificationsViewModel : BaseViewModel {
        public NotificationsViewModel() {
            try {
                IsVisibleMessage = false;
                // The load is started but not awaited, so the constructor returns before the list
                // arrives; errors during loading are handled inside GetNotificationList itself.
                GetNotificationList().ConfigureAwait(true);
            } catch (Exception e) {
                HandleException.GlobalError(e);
            }
        }

        ObservableCollection<Notification> notificationList;
        /// <summary>
        /// Replacing the whole collection raises PropertyChanged so the list view rebinds to the
        /// new items.
        /// </summary>
        public ObservableCollection<Notification> NotificationList {
            get {
                return notificationList;
            }
            set {
                notificationList = value;
                OnPropertyChanged("NotificationList");
            }
        }

        bool isVisibleMessage;
        public bool IsVisibleMessage {
            get {
                return isVisibleMessage;
            }
            set {
                isVisibleMessage = value;
                OnPropertyChanged("IsVisibleMessage");
            }
        }

        string notificationMessage;
        public string NotificationMessage {
            get {
                return notificationMessage;
            }
            set {
                notificationMessage = value;
                OnPropertyChanged("NotificationMessage");
            }
        }

        Command cmdForCancel;
        public Command CommandForCancel {
            get {
                // Cached on first read; the popup is closed first and only then are the unread ids
                // posted, so the mark-as-read requests run after the popup is gone.
                return cmdForCancel ?? (cmdForCancel = new Command(async () => {
                    await OnCancelPopUpClick().ConfigureAwait(true);
                    await ReadNotification().ConfigureAwait(true);
                }));
            }
        }

        /// <summary>
        /// A new command is built on every read; it only hides the message panel and leaves the
        /// popup open.
        /// </summary>
        public Command CommandForCancelPopUp {
            get {
                return new Command(async () => {
                    IsVisibleMessage = false;
                });
            }
        }

        public Command CommandForViewNotification {
            get {
                // The parameter is expected to be the tapped Notification; any other object makes
                // the cast yield null, the Message read throws, GlobalError receives it, and the
                // panel stays visible because IsVisibleMessage was already set to true.
                return new Command(async (object req) => {
                    try {
                        IsVisibleMessage = true;
                        Notification notification = req as Notification;
                        NotificationMessage = notification.Message;
                    } catch (Exception e) {
                        HandleException.GlobalError(e);
                    }
                });
            }
        }

        public static async Task OnCancelPopUpClick() {

            try {
                await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(true);
            } catch (Exception ex) {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Fetches the list, attaches the view command to every item, sets colours, stores the
        /// unread ids, clears IsBusy, and shows an alert when the list is empty.
        /// </summary>
        public async Task GetNotificationList() {
            try {
                IsBusy = true;
                var listResponse = await GetNotificationService.GetNotification().ConfigureAwait(true);
                NotificationList = listResponse.Notifications;
                // Giving each item the view-model command lets the item template bind its tap to
                // CommandForViewNotification.
                NotificationList.ToList().ForEach(x => x.CommandForShowNotification = CommandForViewNotification);
                var idList = new System.Collections.Generic.List<int>();
                foreach (Notification notification in NotificationList) {
                    notification.CommandForShowNotification = CommandForViewNotification;
                    notification.CommandForShowNotification = CommandForViewNotification;
                    // Example: three notifications with ids 5, 6 and 7, where only 6 is unread,
                    // give idList [6]; item 6 gets the hex highlight colour and items 5 and 7 get
                    // white.
                    if (notification.IsRead) {
                        notification.NotificationColor = Xamarin.Forms.Color.White;
                    } else {
                        idList.Add(notification.Id);
                        notification.NotificationColor = Color.FromHex("#DBF3FA");
                    }
                }
                // Stored in a static shared field so ReadNotification can later read the same ids
                // without reloading.
                ConstantsFiels.NotificationIdList = idList;
                // Busy is cleared before the empty-list alert so the indicator does not stay
                // visible while the dialog waits for dismissal.
                IsBusy = false;


                if (NotificationList.Count == 0) {
                    await Application.Current.MainPage.DisplayAlert
                    (InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.AfterNoNotificationFoundKey,
                        InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
            } catch (Exception e) {
                HandleException.GlobalError(e);
                // Resets the busy indicator on failure, since the normal reset above is skipped
                // when an exception is thrown.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Without internet access nothing is posted and the main page is left unchanged.
        /// </summary>
        public async Task ReadNotification() {
            try {
                var readRequest = new NotificationRequestModel();
                readRequest.Ids = ConstantsFiels.NotificationIdList;
                if (Connectivity.NetworkAccess == NetworkAccess.Internet) {
                    if (readRequest != null) {
                        // Each unread id is sent as its own multipart form with a single field
                        // named by NotificationMessageIdKey.
                        if (readRequest.Ids.Count > 0) {
                            foreach (int id in readRequest.Ids) {
                                // Update Notification API
                                using (var postData = new System.Net.Http.MultipartFormDataContent()) {
                                    // The invariant culture keeps the id as plain digits
                                    // regardless of device locale; for example, id 42 is sent as
                                    // "42".
                                    using (var idContent = new System.Net.Http.StringContent(Convert.ToString(id, System.Globalization.CultureInfo.InvariantCulture))) {
                                        postData.Add(idContent, InnovativeResource.InnovativeResource.NotificationMessageIdKey);
                                        await UpdateNotificationService.PostNotification(postData).ConfigureAwait(true);
                                    }
                                }
                            }
                        }
                        // Checked after the loop, even when there were no ids; when true, the
                        // app's main page is replaced by a new MasterContainerPage.
                        if (Helper.IsStatusCode) {
                            Application.Current.MainPage = new Views.MasterContainerPage();
                        }
                    }
                }
            } catch (Exception e) {
                HandleException.GlobalError(e);
            }
        }
    }
}
