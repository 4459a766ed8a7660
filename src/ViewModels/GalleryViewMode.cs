/*
 * Lets the user browse a vehicle's gallery images within a date and time window, narrow them by
 * event, preview one image in a frame and send an image by email. OnShowImageList posts the window
 * and ConstantsFiels.Currentvehicle.Id to the gallery service. It keeps the full result in
 * allImageList and exposes it through ImageList and EventsList. ImageOnEvent then filters
 * allImageList whenever SelectedEvent changes. The four date and time setters start reloads on
 * their own, guarded by the four public IsClick flags. The thumbnail and share commands pass the
 * chosen image through ConstantsFiels.CurrentImageSelected.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using TorsaNor.Models;
using TorsaNor.Services;
using System.Net.Http;
using System.Threading.Tasks;
using TorsaNor.Utilities;
using System.Linq;
using System.Net;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using System.Globalization;
using Xamarin.Essentials;
using Image = TorsaNor.Models.Image;

namespace TorsaNor.ViewModels
{
    using InnovativeResource = TorsaNor.InnovativeResource.InnovativeResource;
    public class GalleryViewMode : BaseViewModel
    {
        #region Fields 
        private DateTime notificationStartDate, notificationEndDate;
        private TimeSpan notificationStarTime, notificationEndTime;
        private ObservableCollection<Image> imageList;
        private ObservableCollection<Image> FilterEventimageList;
        /// <summary>
        /// Holds the full result of the last successful load. ImageList holds either this same
        /// collection or a filtered copy of it.
        /// </summary>
        private ObservableCollection<Image> allImageList;
        private ObservableCollection<EventSelectListItem> eventsList;
        private EventSelectListItem selectedEvent;        
        private bool isVisibleFrame;
        private string thumbnailImage, thumbnailEvent, receivedTime;

        /// <summary>
        /// Each flag makes its matching setter reload the list. Every setter sets its flag to true
        /// only after its check, so an assignment reloads only if the flag was already true
        /// beforehand.
        /// </summary>
        public bool NotificationStartDateIsClick;
        public bool NotificationEndDateIsClick;
        public bool NotificationStarTimeIsClick;
        public bool NotificationEndTimeIsClick;
        private Xamarin.Forms.Command cmdForCancel;
        private Xamarin.Forms.Command cmdForShowImageList;
        public Xamarin.Forms.Command cmdForShareImage;
        private Xamarin.Forms.Command cmdForHideThumbail;
        private Xamarin.Forms.Command cmdForRefresh;
        #endregion

        #region constructor
        public GalleryViewMode()
        {
            try
            {
                NotificationStartDateIsClick = false;
                NotificationEndDateIsClick = false;
                NotificationStarTimeIsClick = false;
                NotificationEndTimeIsClick = false;
                // Default window, traced for a view model built at 14:30 on day D. The start is D
                // minus one at 00:00 plus 14:30, and the end is D at 00:00 plus 14:30, giving the
                // last 24 hours.
                NotificationStartDate = DateTime.Now.Date.AddDays(-1);
                // The setter above has just set this flag to true, and it is reset here, as is the
                // start-time flag below. After construction the start-date and start-time flags
                // are false while the end-date and end-time flags are true. So the next set of an
                // end value reloads the list, while the next set of a start value only arms its
                // flag.
                NotificationStartDateIsClick = false;
                NotificationEndDate = DateTime.Now.Date;
                NotificationStarTime = DateTime.Now.TimeOfDay;
                NotificationEndTime = DateTime.Now.TimeOfDay;
                NotificationStarTimeIsClick = false;
                EventsList = new ObservableCollection<EventSelectListItem>()
                {
                    new EventSelectListItem {Text=InnovativeResource.SelectEventKey,Value=0 }
                };

            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        #endregion
        #region properties
        public DateTime NotificationStartDate
        {
            get
            {

                return notificationStartDate;
            }

            set
            {

                notificationStartDate = value;

                // Even an equal value starts a reload once the flag is set. The task is discarded,
                // so the change notification goes out without waiting for the load, and
                // OnShowImageList catches its own exceptions.
                if (NotificationStartDateIsClick) { _ = OnShowImageList(); } OnPropertyChanged(nameof(NotificationStartDate));
                NotificationStartDateIsClick = true;
            }
        }
        public DateTime NotificationEndDate
        {
            get
            {

                return notificationEndDate;
            }

            set
            {

                notificationEndDate = value;
                if (NotificationEndDateIsClick) { _ = OnShowImageList(); } OnPropertyChanged(nameof(NotificationEndDate));
                NotificationEndDateIsClick = true;
            }
        }
        public ObservableCollection<Image> ImageList
        {
            get
            {

                return imageList;
            }

            set
            {

                imageList = value;
                OnPropertyChanged(nameof(ImageList));
            }
        }
        public TimeSpan NotificationStarTime
        {
            get
            {

                return notificationStarTime;
            }

            set
            {
                notificationStarTime = value;
                if (NotificationStarTimeIsClick) { _ = OnShowImageList(); } OnPropertyChanged(nameof(NotificationStarTime));
                NotificationStarTimeIsClick = true;
            }
        }

        public TimeSpan NotificationEndTime
        {
            get
            {

                return notificationEndTime;
            }

            set
            {
                notificationEndTime = value;
                if (NotificationEndTimeIsClick) { _ = OnShowImageList(); } OnPropertyChanged(nameof(NotificationEndTime));
                NotificationEndTimeIsClick = true;
            }
        }
        public bool IsVisibleFrame
        {
            get
            {

                return isVisibleFrame;
            }

            set
            {

                isVisibleFrame = value;
                OnPropertyChanged(nameof(IsVisibleFrame));
            }
        }
        public string ThumbnailImage
        {
            get
            {

                return thumbnailImage;
            }

            set
            {

                thumbnailImage = value;
                OnPropertyChanged(nameof(ThumbnailImage));
            }
        }
        public string ThumbnailEvent
        {
            get
            {

                return thumbnailEvent;
            }

            set
            {

                thumbnailEvent = value;
                OnPropertyChanged(nameof(ThumbnailEvent));
            }
        }


        public ObservableCollection<EventSelectListItem> EventsList
        {
            get
            {

                return eventsList;
            }

            set
            {

                eventsList = value;
                OnPropertyChanged(nameof(EventsList));
            }
        }
        public EventSelectListItem SelectedEvent
        {
            get
            {

                return selectedEvent;
            }

            set
            {
                selectedEvent = value;
                // ImageOnEvent runs before the change notification, so ImageList is already
                // filtered when listeners learn of the new selection.
                ImageOnEvent();
                OnPropertyChanged(nameof(SelectedEvent));
            }
        }

        public string ReceivedTime
        {
            get
            {
                return receivedTime;
            }

            set
            {
                receivedTime = value;
                OnPropertyChanged(nameof(ReceivedTime));
            }
        }
        #endregion


        #region Commands
        public Command CommandForCancel
        {
            get
            {
                return cmdForCancel ?? (cmdForCancel = new Xamarin.Forms.Command(async () =>
                {
                    await OnCancelPopUpClick().ConfigureAwait(true);

                }));
            }
        }
        public ICommand CommandForShowImageList
        {
            get
            {
                return cmdForShowImageList ?? (cmdForShowImageList = new Xamarin.Forms.Command(async () =>
                {
                    await OnShowImageList().ConfigureAwait(true);

                }));
            }
        }

        /// <summary>
        /// Because this property is expression-bodied, each read builds a new Command.
        /// OnShowImageList reads it once per image, so every image gets its own instance. The
        /// parameter is the tapped Image, and IsBusy covers both the download and the mail
        /// composer.
        /// </summary>
        public Command CommandForShareImageOnEmail => new Command(async (imgModel) =>
        {
            IsBusy = true;
            Image image = imgModel as Image;
            await OnShareImageOnEmail(image).ConfigureAwait(true);
            IsBusy = false;
        });


        public Command CommandForShareThumbnailOnEmail => new Command(async () =>
        {
            IsBusy = true;
            // Shares the image last opened through CommandForSowThumbnail, which stores it in
            // ConstantsFiels.CurrentImageSelected, so that command has to have run first.
            await OnShareImageOnEmail(ConstantsFiels.CurrentImageSelected).ConfigureAwait(true);
            IsBusy = false;

        });








        public Command CommandForHideThumbnail
        {
            get
            {
                return cmdForHideThumbail ?? (cmdForHideThumbail = new Xamarin.Forms.Command(() =>
                {
                    OnCancelThumbnailPopUpClick();

                }));
            }
        }


        public Command CommandForSowThumbnail => new Command((imgModel) =>
        {
            try
            {
                Image image = imgModel as Image;
                // The image is kept in shared static state so that the thumbnail share command can
                // reach the image the frame is showing.
                ConstantsFiels.CurrentImageSelected = image;
                ShowThumbnail(image);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        });



        public Command CommandForRefresh
        {
            get
            {
                return cmdForRefresh ?? (cmdForRefresh = new Xamarin.Forms.Command(async () =>
                {
                    await OnShowImageList().ConfigureAwait(true);

                }));
            }
        }

        #endregion

        #region Methods 

        /// <summary>
        /// Static because it uses only the popup navigation stack. It closes whichever popup is on
        /// top.
        /// </summary>
        public static async Task OnCancelPopUpClick()
        {
            try
            {
                
                await PopupNavigation.Instance.PopAsync().ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        public async Task OnShowImageList()
        {
          
            try
            {
                // The date values carry midnight and the time pickers add the time of day. For
                // example, a start date of D with a time of 08:15 gives D at 08:15.
                DateTime startAt = NotificationStartDate.Add(NotificationStarTime);
                DateTime endAt = NotificationEndDate.Add(NotificationEndTime);
                // The invariant format info stops the date and time separators in DateFormatAPI
                // from following the device culture.
                string startDateTime = startAt.ToString(InnovativeResource.DateFormatAPI, DateTimeFormatInfo.InvariantInfo);
                string endDateTime = endAt.ToString(InnovativeResource.DateFormatAPI, DateTimeFormatInfo.InvariantInfo);
                IsBusy = true;
                using (MultipartFormDataContent postData = new MultipartFormDataContent())
                {
                    // The vehicle comes from shared static state, which has to be set before any
                    // load runs.
                    StringContent vehicleId = new StringContent(Convert.ToString(ConstantsFiels.Currentvehicle.Id, CultureInfo.InvariantCulture));                   
                    StringContent endAtContent = new StringContent(endDateTime);
                    StringContent startAtContent = new StringContent(startDateTime);
                    postData.Add(endAtContent, InnovativeResource.GalleryEndAt);
                    postData.Add(vehicleId, InnovativeResource.GalleryId);                  
                    postData.Add(startAtContent, InnovativeResource.GalleryStartAt);
                    GalleryResponseModel res = new GalleryResponseModel();
                    // When offline, only the alert is shown: Helper.IsStatusCode still tells of an
                    // earlier call, so the list and the filter choices are left as they are.
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                       res = await GalleryService.PostGallery(postData).ConfigureAwait(true);
                    }
                    else
                    {
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert(InnovativeResource.InternetConnetionHeader, InnovativeResource.InternetConnectionMessage, InnovativeResource.CancelButton).ConfigureAwait(true);
                        return;
                    }

                    if (Helper.IsStatusCode)
                    {
                        IsBusy = false;
                        // The service's collection becomes the master list. The commands are
                        // assigned on the Image objects themselves, and ToList is used only to
                        // supply ForEach.
                        allImageList = res.Images;
                        allImageList.ToList().ForEach(s => s.CommandForShowThumbnails = CommandForSowThumbnail);
                        allImageList.ToList().ForEach(s => s.CommandForShareImage = CommandForShareImageOnEmail);
                        // ImageList points at the very same collection, which is what ImageOnEvent
                        // restores when the placeholder event is chosen.
                        ImageList = allImageList;
                        EventsList = res.EventSelectListItems;
                        // The event choices are rebuilt with the placeholder first and copies of
                        // the service items after it. For example, events A and B come back as
                        // placeholder (value 0), A, B. Because EventsList briefly holds the raw
                        // service list, listeners see two changes.
                        ObservableCollection<EventSelectListItem> eventcollection = new ObservableCollection<EventSelectListItem>()
                        {
                            new EventSelectListItem {Text=InnovativeResource.SelectEventKey,Value=0 }
                        };
                        foreach (EventSelectListItem evnt in EventsList)
                        {
                            eventcollection.Add(new EventSelectListItem { Text = evnt.Text, Value = evnt.Value });
                        }
                        EventsList = eventcollection;
                        // An empty result still replaces the image list and the event choices
                        // before the no-data alert appears.
                        if (res.Images.Count == 0)
                        {
                            await Application.Current.MainPage.DisplayAlert(InnovativeResource.AlertMessageHeader, InnovativeResource.ErrorNoDataFound, InnovativeResource.CancelButton).ConfigureAwait(true);
                        }
                    }
                    else
                    {
                        IsBusy = false;
                        // Helper.ErrorMessage is shown as it stands whenever the shared flag
                        // reports failure.
                        await Application.Current.MainPage.DisplayAlert(InnovativeResource.AlertMessageHeader, Helper.ErrorMessage, InnovativeResource.CancelButton).ConfigureAwait(true);
                    }

                    endAtContent.Dispose();
                    startAtContent.Dispose();
                    vehicleId.Dispose();
                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
                IsBusy = false;
            }

        }

        public async Task OnShareImageOnEmail(Image image)
        {
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    string source = image.Source;
                    // The download is awaited, so the UI thread stays free and shows the busy
                    // indicator until the whole image arrives.
                    byte[] data = await webClient.DownloadDataTaskAsync(source).ConfigureAwait(true);
                    EmailMessage message = new EmailMessage
                    {
                        Subject = InnovativeResource.ImageShareSubKey,
                        Body = InnovativeResource.ImageShareBodyKey + ConstantsFiels.Currentvehicle.FullName                     
                    };
                    // The file name is the last path segment with any query removed. For example,
                    // a source ending in /photos/cam1.jpg?t=5 gives cam1.jpg.
                    var filename = source.Substring(source.LastIndexOf('/') + 1);
                    filename = filename.Split('?')[0];
                    string filePath = System.IO.Path.Combine(FileSystem.CacheDirectory, filename);
                    // The file is written into the app cache so the mail composer can attach it by
                    // path. Sharing another image with the same file name later overwrites this
                    // file.
                    System.IO.File.WriteAllBytes(filePath, data);
                    message.Attachments.Add(new EmailAttachment(filePath));
                    await Xamarin.Essentials.Email.ComposeAsync(message);
                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
                // Clears the busy flag when the download, file write or composer fails. The
                // calling command clears it again after this method returns.
                IsBusy = false;
            }

        }
        public void ShowThumbnail(Image image)
        {
            try
            {
                IsVisibleFrame = true;
                // Copies the image's source, event and received text into separate bindable
                // properties. The frame stays visible until OnCancelThumbnailPopUpClick hides it.
                ThumbnailImage = image.Source;
                ThumbnailEvent = image.Event;
                ReceivedTime = image.Received;
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }

        }
        public void OnCancelThumbnailPopUpClick()
        {
            try
            {
                IsVisibleFrame = false;
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        public void ImageOnEvent()
        {
            try
            {
                // This query is lazy, so it is only evaluated in the else branch. If
                // allImageList is null because no load has finished, the call throws and the
                // global handler receives the exception.
                var filteredImage = allImageList.Where(x => x.Event == SelectedEvent.Text);
                // Matching uses the event Text, not its Value, and the placeholder text brings
                // back the full list. For example, choosing an event whose Text is Motion keeps
                // only images whose Event is exactly Motion.
                if (SelectedEvent.Text == InnovativeResource.SelectEventKey)
                {
                    ImageList = allImageList;
                }
                else
                {
                    ImageList = new ObservableCollection<Image>(filteredImage);
                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);

            }
        }
        #endregion

    }
}
