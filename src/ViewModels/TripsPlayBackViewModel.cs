using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorsaNor.Models;
using TorsaNor.Utilities;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Point = TorsaNor.Models.Point;

namespace TorsaNor.ViewModels
{
    /// <summary>
    /// Plays back a trip on TripsPlayBackPage from the points TripsViewModel left in
    /// ConstantsFiels: draws the route, steps the vehicle along it on a timer with the progress
    /// bar and each point's time stamp, and shows the trip's fields in the header.
    /// </summary>
    public class TripsPlayBackViewModel : BaseViewModel
    {
        #region Static Members

        public static event Action<double, double> setInitiaCameraUpdate;
        public static event Action<List<Position>> calcluateRoute;
        public static event Action<Position, int, List<Position>> updateLocationPostion;
        public static event Action<double> updateProgressBar;
        public static event Action<List<Position>> resetLocationPostion;

        private static TripsModel selectedTrip;
        // The page handlers stay attached to the static events, so only the newest instance may
        // raise them; an older one whose popup was closed without cancel stops at its next tick.
        private static TripsPlayBackViewModel liveInstance;

        /// <summary>
        /// Set by the page after the view model exists and right after the camera handler is
        /// attached, so the camera is placed on the trip's first position here.
        /// </summary>
        public static TripsModel SelectedTrip
        {
            get => selectedTrip;
            set
            {
                selectedTrip = value;
                List<Position> positions = ConstantsFiels.CurrentVehiclePostionList;
                if (positions != null && positions.Count > 0)
                {
                    setInitiaCameraUpdate?.Invoke(positions[0].Latitude, positions[0].Longitude);
                }
            }
        }

        #endregion

        #region Private Variables

        private string startAt, startAddress, duration, endAt, endAddress, distance;
        private string videoPlayPauseImage, timeStampText;
        private List<Position> positions;
        private List<Point> points;
        private int index;
        private bool isLoaded;
        private bool isPlaying;
        private bool isCancelled;

        #endregion

        #region Constructor

        public TripsPlayBackViewModel()
        {
            try
            {
                liveInstance = this;
                VideoPlayPauseImage = InnovativeResource.InnovativeResource.PlayImage;
                CommandForCancel = new Command(async () => await OnCancelPopUpClick().ConfigureAwait(true));
                CommandForPauseVehicle = new Command(OnPlayPauseClick);
                CommandForStopVehicle = new Command(OnStopClick);
                // The page attaches its handlers and sets SelectedTrip only after this constructor
                // returns, so nothing is raised here; the first tick loads the trip.
                Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(1), OnTimerTick);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        #endregion

        #region Data Members

        public string StartAt { get => startAt; set { startAt = value; OnPropertyChanged(nameof(StartAt)); } }

        public string StartAddress { get => startAddress; set { startAddress = value; OnPropertyChanged(nameof(StartAddress)); } }

        public string Duration { get => duration; set { duration = value; OnPropertyChanged(nameof(Duration)); } }

        public string EndAt { get => endAt; set { endAt = value; OnPropertyChanged(nameof(EndAt)); } }

        public string EndAddress { get => endAddress; set { endAddress = value; OnPropertyChanged(nameof(EndAddress)); } }

        public string Distance { get => distance; set { distance = value; OnPropertyChanged(nameof(Distance)); } }

        /// <summary>
        /// Shows pause while the vehicle moves and play while it stands.
        /// </summary>
        public string VideoPlayPauseImage { get => videoPlayPauseImage; set { videoPlayPauseImage = value; OnPropertyChanged(nameof(VideoPlayPauseImage)); } }

        /// <summary>
        /// The description of the point the vehicle is at.
        /// </summary>
        public string TimeStampText { get => timeStampText; set { timeStampText = value; OnPropertyChanged(nameof(TimeStampText)); } }

        public Command CommandForCancel { get; }

        public Command CommandForPauseVehicle { get; }

        public Command CommandForStopVehicle { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Runs on the UI thread once a second; returning false ends the timer.
        /// </summary>
        private bool OnTimerTick()
        {
            try
            {
                if (isCancelled || liveInstance != this)
                {
                    return false;
                }

                if (!isLoaded)
                {
                    isLoaded = true;
                    return LoadTrip();
                }

                if (isPlaying)
                {
                    StepVehicle();
                }

                return true;
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
                return false;
            }
        }

        /// <summary>
        /// Fills the header and draws the route, then starts playing. Returns false when the trip
        /// has fewer than two positions, so only the header is shown.
        /// </summary>
        private bool LoadTrip()
        {
            TripsModel trip = SelectedTrip;
            if (trip != null)
            {
                StartAt = trip.StartAt;
                StartAddress = trip.StartAddress;
                Duration = trip.Duration;
                EndAt = trip.EndAt;
                EndAddress = trip.EndAddress;
                Distance = trip.Distance;
            }

            // TripsViewModel fills the positions only when there are at least two points, and then
            // one per point in the same order, so an index serves both lists.
            positions = ConstantsFiels.CurrentVehiclePostionList;
            if (positions == null || positions.Count < 2)
            {
                return false;
            }

            points = ConstantsFiels.GetCurrentPointsResponseModel.Points;
            index = 0;
            calcluateRoute?.Invoke(positions);
            TimeStampText = points[0].Description;
            SetPlaying(true);
            return true;
        }

        private void StepVehicle()
        {
            index++;
            updateLocationPostion?.Invoke(positions[index], index, positions);
            updateProgressBar?.Invoke((double)index / (positions.Count - 1));
            TimeStampText = points[index].Description;
            if (index == positions.Count - 1)
            {
                SetPlaying(false);
            }
        }

        private void SetPlaying(bool playing)
        {
            isPlaying = playing;
            VideoPlayPauseImage = playing ? InnovativeResource.InnovativeResource.PauseImage : InnovativeResource.InnovativeResource.PlayImage;
        }

        private void OnPlayPauseClick()
        {
            try
            {
                // Nothing to play until the route is drawn, or when the trip has no route.
                if (positions == null || positions.Count < 2)
                {
                    return;
                }

                if (isPlaying)
                {
                    SetPlaying(false);
                    return;
                }

                // At the end the page has trimmed the planned route away, so it is redrawn and
                // played again from the start.
                if (index == positions.Count - 1)
                {
                    ResetPlayBack();
                }

                SetPlaying(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        private void OnStopClick()
        {
            try
            {
                if (positions == null || positions.Count < 2)
                {
                    return;
                }

                ResetPlayBack();
                SetPlaying(false);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        private void ResetPlayBack()
        {
            index = 0;
            resetLocationPostion?.Invoke(positions);
            updateProgressBar?.Invoke(0);
            TimeStampText = points[0].Description;
        }

        private async Task OnCancelPopUpClick()
        {
            try
            {
                // Ends the timer for good, so this instance raises nothing after the popup closes.
                isCancelled = true;
                isPlaying = false;
                await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        #endregion
    }
}
