/*
 * Builds the vehicle list from the cached configuration in ConstantsFiels and gives every vehicle
 * the same open-detail command. A tap on any row therefore comes back to this view model with that
 * vehicle as the parameter. Opening a vehicle first pops this popup and then pushes
 * VehicleUpdatePage for it.
 */
using TorsaNor.Models;
using TorsaNor.Utilities;
using TorsaNor.Views;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TorsaNor.ViewModels
{
    /// <summary>
    /// View model for the vehicle list popup; tapping a vehicle opens its update popup.
    /// </summary>
    public class VehicleViewModel : BaseViewModel
    {
        public VehicleViewModel()
        {
            try
            {
                // If the configuration itself is null, this access throws and the catch below logs
                // it; a null Vehicles just leaves VehicleList null.
                if (ConstantsFiels.GetCongigurationList.Vehicles != null)
                {
                    // Assigns the cached collection itself, not a copy, so this list and the
                    // configuration hold the same vehicles.
                    VehicleList = ConstantsFiels.GetCongigurationList.Vehicles;
                    // ToList only supplies a List for ForEach. The Vehicle objects are the cached
                    // ones, so the command stays set on them in the cache too.
                    VehicleList.ToList().ForEach(s => { s.CommandForOpenVehDetail = CommandForOpenVehDetail; });
                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        #region variable
        ObservableCollection<Vehicle> vehicleList;
        Command cmdForCancel;
        Command cmdForOpenVehDetail;
        #endregion

        #region property
        public ObservableCollection<Vehicle> VehicleList
        {
            get => vehicleList;
            set
            {
                vehicleList = value;
                OnPropertyChanged(nameof(VehicleList));
            }
        }
        #endregion

        #region command
        public Command CommandForCancel
        {
            get
            {
                return cmdForCancel ?? (cmdForCancel = new Command(async () => await OnCancelClick().ConfigureAwait(true)));
            }
        }

        /// <summary>
        /// Given to every vehicle in the list; the parameter is the tapped vehicle.
        /// </summary>
        public Command CommandForOpenVehDetail
        {
            get
            {
                // The parameter reaches Vehicle through as, so a parameter of any other type
                // arrives as null.
                return cmdForOpenVehDetail ?? (cmdForOpenVehDetail = new Command(async (vehicle) => await OnOpenVehicleDetailClick(vehicle as Vehicle).ConfigureAwait(true)));
            }
        }
        #endregion

        #region Command Functions
        public static async Task OnCancelClick()
        {
            try
            {
                // Closes the list without changing the cached vehicles.
                await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Closes the list before opening the update popup, so the two are not stacked.
        /// </summary>
        public static async Task OnOpenVehicleDetailClick(Vehicle vehicle)
        {
            try
            {
                await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(true);
                await PopupNavigation.Instance.PushAsync(new VehicleUpdatePage(vehicle), true).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        #endregion
    }
}
