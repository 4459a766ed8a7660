/*
 * Drives a trips screen. Four bound date and time properties define a time window, and changing
 * any of them after its first assignment reloads the current vehicle's trips through
 * GetTripsDetail. The response's date groups are flattened into one TripsDetail list, in which the
 * first trip of each new date is marked as a header and every row shares the same play command.
 * Tapping play runs GetPointsList, which loads the trip's route points, stores them in static
 * fields of ConstantsFiels and opens TripsPlayBackPage as a popup, while CommandForCancel closes
 * the top popup. Each step catches its own exceptions and hands them to GlobalError instead of
 * letting them propagate.
 */
#region Namespace
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using TorsaNor.InnovativeResource;
using TorsaNor.Models;
using TorsaNor.Services;
using TorsaNor.Utilities;
using TorsaNor.Views;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Trip = TorsaNor.Models.Trip;
using Point = TorsaNor.Models.Point;
#endregion

namespace TorsaNor.ViewModels
{
    /// <summary>
    /// ViewModel class for Trips View
    /// </summary>
    public class TripsViewModel : BaseViewModel
    {

        #region Private Variables

        private DateTime tripsStartDate;
        private DateTime tripsEndDate;
        private TimeSpan tripsEndTime;
        private TimeSpan tripsStarTime;
        private ObservableCollection<TripGroup> tripsList;
        private string driverNameText;
        bool isClickable = true;
        /// <summary>
        /// Each IsClick flag arms its property's setter: while it is false an assignment only
        /// stores the value and then sets the flag, and once it is true every later assignment also
        /// starts a reload through GetTripsDetail.
        /// </summary>
        public bool TripsStartDateIsClick;
        public bool TripsEndDateIsClick;
        public bool TripsStarTimeIsClick;
        public bool TripsEndTimeIsClick;
        private ObservableCollection<TripsModel> tripsDetail;
        /// <summary>
        /// Both commands are created lazily on first read and cached, so every caller gets the same
        /// instance.
        /// </summary>
        Command cmdForCancel;
        Command cmdForTripPlay;

        #endregion

        #region Constructor


        /// <summary>
        /// TripsViewModel class constructor
        /// </summary>
        public TripsViewModel()
        {
            try
            {
                // The flags are cleared before the properties are assigned, so these initial
                // assignments store the defaults without calling the server.
                TripsStartDateIsClick = false;
                TripsEndDateIsClick = false;
                TripsStarTimeIsClick = false;
                TripsEndTimeIsClick = false;
                // Defaults give a window from yesterday at the current time of day to today at the
                // same time; for example, at 14:30 on the 10th the window runs from 14:30 on the
                // 9th to 14:30 on the 10th.
                TripsStartDate = DateTime.Now.Date.AddDays(-1);
                // The assignment just above set this flag to true, and clearing it here means the
                // start date's next assignment also skips the reload. The end date and end time
                // flags are left true, so their next assignment does reload.
                TripsStartDateIsClick = false;
                TripsEndDate = DateTime.Now.Date;
                TripsStarTime = DateTime.Now.TimeOfDay;
                TripsEndTime = DateTime.Now.TimeOfDay;
                TripsStarTimeIsClick = false;
            }
            catch (Exception ex)
            {
                ex.GlobalError();
            }
        }
        #endregion

        #region Data Members

        
        /// <summary>
        /// Gets or sets variable that denoted the DriverNameText
        /// </summary>
        public string DriverNameText { get => driverNameText; set { driverNameText = value; OnPropertyChanged(nameof(DriverNameText)); } }
        /// <summary>
        /// Gets or sets variable that denoted the TripsStartDate
        /// </summary>
        public DateTime TripsStartDate { get => tripsStartDate; set { tripsStartDate = value; if (TripsStartDateIsClick) { GetTripsDetail().ConfigureAwait(true); } OnPropertyChanged(nameof(TripsStartDate)); TripsStartDateIsClick = true; } }
        /// <summary>
        /// Gets or sets variable that denoted the TripsEndDate
        /// </summary>
        public DateTime TripsEndDate { get => tripsEndDate; set { tripsEndDate = value; if (TripsEndDateIsClick) { GetTripsDetail().ConfigureAwait(true); } OnPropertyChanged(nameof(TripsEndDate)); TripsEndDateIsClick = true;  } }

        /// <summary>
        /// Gets or sets the trip groups
        /// </summary>
        public ObservableCollection<TripGroup> TripsList { get => tripsList; set { tripsList = value; OnPropertyChanged(nameof(TripsList)); } }

        /// <summary>
        /// Gets or sets the trips detail
        /// </summary>
        public ObservableCollection<TripsModel> TripsDetail { get => tripsDetail; set { tripsDetail = value; OnPropertyChanged(nameof(TripsDetail));} }

        /// <summary>
        /// Gets or sets the value of TripsStarTime
        /// </summary>
        public TimeSpan TripsStarTime { get => tripsStarTime; set { tripsStarTime = value; if (TripsStarTimeIsClick) { GetTripsDetail().ConfigureAwait(true); } OnPropertyChanged(nameof(TripsStarTime)); TripsStarTimeIsClick = true; } }
        /// <summary>
        /// Gets or sets the value of TripsEndTime
        /// </summary>

        public TimeSpan TripsEndTime { get => tripsEndTime; set { tripsEndTime = value; if (TripsEndTimeIsClick) { GetTripsDetail().ConfigureAwait(true); } OnPropertyChanged(nameof(TripsEndTime)); TripsEndTimeIsClick = true; } }

        /// <summary>
        /// Provide the commanding for selecting cancelling popUp
        /// </summary>
        public ICommand CommandForCancel
        {
            get
            {
                if (cmdForCancel == null)
                {
                    // The static method is wrapped so the command awaits it and any error stays
                    // inside that method's own catch.
                    cmdForCancel = new Command(async () => { await OnCancelPopUpClick().ConfigureAwait(true); });
                }

                return cmdForCancel;
            }
        }
        /// <summary>
        /// Provide the commanding for selecting trips play
        /// </summary>
        public Command CommandForTripsPlay
        {
            get
            {
                if (cmdForTripPlay == null)
                {
                    // isClickable drops taps that arrive while a playback is loading. GetPointsList
                    // catches its own exceptions, so the flag is restored even when loading fails
                    // or the parameter is not a TripsModel.
                    cmdForTripPlay = new Command(async (req) => {  if (isClickable) { isClickable = false; TripsModel detail = req as TripsModel; await GetPointsList(detail).ConfigureAwait(true); isClickable = true; } });
                }

                return cmdForTripPlay;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// This method will call when cancel click
        /// </summary>
        /// <returns></returns>
        public static async Task OnCancelPopUpClick()
        {
            try
            {
                await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                ex.GlobalError();
            }
        }

        /// <summary>
        /// This method is used for getting the Trips from server/database
        /// </summary>
        public async Task GetTripsDetail()
        {
            try
            {
                // IsBusy is cleared on every path before an alert is shown or the method ends,
                // including in the catch.
                IsBusy = true;
                // The date (midnight) and the time of day are added together.
                DateTime beginingTime = TripsStartDate.Add(TripsStarTime);
                DateTime endingTime = TripsEndDate.Add(TripsEndTime);
                // Invariant formatting keeps the request's date text the same whatever the device
                // culture is.
                string startTime = beginingTime.ToString(InnovativeResource.InnovativeResource.DateFormatAPI, DateTimeFormatInfo.InvariantInfo);
                string endTime = endingTime.ToString(InnovativeResource.InnovativeResource.DateFormatAPI, DateTimeFormatInfo.InvariantInfo);
                // The three parts are sent as multipart form fields named by resource keys. The
                // using block disposes postData on every exit, including the early return below.
                using (var postData = new MultipartFormDataContent())
                {
                    StringContent vehicleId = new StringContent(Convert.ToString(ConstantsFiels.newVehicleId, CultureInfo.InvariantCulture));
                    StringContent endAtContent = new StringContent(endTime);
                    StringContent startAtContent = new StringContent(startTime);
                    postData.Add(endAtContent, InnovativeResource.InnovativeResource.TripsEndAtKey);
                    postData.Add(vehicleId, InnovativeResource.InnovativeResource.TripsIdKey);
                    postData.Add(startAtContent, InnovativeResource.InnovativeResource.TripsStartAtKey);
                    TripsResponseModel res = new TripsResponseModel();
                    // When offline, only the alert is shown: Helper.IsStatusCode still tells of an
                    // earlier call, so the list is left as it is.
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        res = await GetTripsService.PostTrips(postData).ConfigureAwait(true);
                    }
                    else
                    {
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.InternetConnetionHeader, InnovativeResource.InnovativeResource.InternetConnectionMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                        return;
                    }

                    ObservableCollection<TripsModel> datalist = new ObservableCollection<TripsModel>();
                    // Success is read from Helper.IsStatusCode rather than from res.
                    if (Helper.IsStatusCode)
                    {
                        string previousdate = string.Empty;
                        string date = string.Empty;
                        bool isDateHeader = false;
                        // A trip is a date header when its group's DateOn differs from the
                        // previous trip's. For groups A with two trips and B with one, the flags
                        // are true, false, true. A group with no trips adds no rows and leaves
                        // previousdate unchanged, so two neighbouring groups with the same DateOn
                        // produce only one header.
                        foreach (var tripGroup in res.TripGroups)
                        {
                            date = tripGroup.DateOn;
                            foreach (var trip in tripGroup.Trips)
                            {
                                if (previousdate != date)
                                {
                                    isDateHeader = true;
                                }
                                else
                                {
                                    isDateHeader = false;
                                }

                                datalist.Add(new TripsModel { DateOn = date, Distance = trip.Distance, Driver = trip.Driver, Duration = trip.Duration, EndAddress = trip.EndAddress, EndAt = trip.EndAt, Id = trip.Id, StartAddress = trip.StartAddress, StartAt = trip.StartAt, IsDateHeader = isDateHeader });
                                previousdate = date;
                            }
                        }

                        // The new collection replaces the old one as a whole, so the view gets one
                        // change notification instead of one per row.
                        TripsDetail = datalist;
                        foreach (var detail in TripsDetail)
                        {
                            // Every row shares this one command, so the isClickable guard applies
                            // across all rows.
                            detail.CommandForTripPlayBack = CommandForTripsPlay;
                            // Rows whose driver equals the no-driver key hide the driver name, and
                            // DriverNameText takes that key's value; it is not reset when no such
                            // row exists.
                            if (detail.Driver == InnovativeResource.InnovativeResource.NoDriverAssignedKey)
                            {
                                DriverNameText = detail.Driver;
                                detail.IsDriverNameVisible = false;
                                detail.Driver = InnovativeResource.InnovativeResource.NoDriverAssignedKey;
                            }
                            else
                            {
                                detail.IsDriverNameVisible = true;
                            }
                    
                        }

                        IsBusy = false;
                        // An empty result still replaces TripsDetail with an empty list before the
                        // no-trips alert is shown. A null TripGroups throws instead and ends in
                        // the catch.
                        if (res.TripGroups.Count == 0)
                        {
                            await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.AfterTripsNoFoundKey, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                        }
                    }
                    else
                    {
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, Helper.ErrorMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                    }
                    endAtContent.Dispose();
                    startAtContent.Dispose();
                    vehicleId.Dispose();
                    
                }
            }
            catch (Exception ex)
            {
                ex.GlobalError();
                IsBusy = false;
            }
        }
        /// <summary>
        /// This method is used for getting the route points of a trip and opening the playback popup
        /// </summary>
        /// <param name="TripDetail">TripDetail</param>
        public async Task GetPointsList(TripsModel TripDetail)
        {
            try
            {
                // The trip's Id selects the route, and the whole response is kept in a static
                // field on ConstantsFiels.
                GetPointsResponseModel response = await GetPointsService.GetPointsDetail(TripDetail.Id).ConfigureAwait(true);
                ConstantsFiels.GetCurrentPointsResponseModel = response;
                List<Position> positions = new List<Position>();
                // Positions are filled only when there are at least two points, because a route
                // needs two ends. A null list, an empty list or a single point leaves positions
                // empty, and that empty list is still stored below.
                if (response.Points != null && response.Points.Count > 1)
                {
                        foreach (Point point in response.Points)
                    {
                            positions.Add(new Position(point.Latitude, point.Longitude));
                    }
                }
                
                // The response and the positions are written to ConstantsFiels before
                // TripsPlayBackPage is created and pushed, so both are in place when the page is
                // built.
                ConstantsFiels.CurrentVehiclePostionList = positions;
               
                await PopupNavigation.Instance.PushAsync(new TripsPlayBackPage(TripDetail), true).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                ex.GlobalError();
            }
        }
        #endregion
    }

}
