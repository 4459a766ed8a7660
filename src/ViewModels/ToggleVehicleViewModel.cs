/*
 * View model for the vehicle picker. It shows the vehicles from the cached configuration, gives
 * each one the shared select command, and narrows the list by name when searched. Selecting a
 * vehicle copies its details into ConstantsFiels statics and fetches its armed state. It then
 * replaces the main page and can open the welcome guide.
 */
using TorsaNor.Models;
using TorsaNor.Services;
using TorsaNor.Utilities;
using TorsaNor.Views;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorsaNor.ViewModels
{
    public class ToggleVehicleViewModel : BaseViewModel
    {
        public ToggleVehicleViewModel()
        {
            try
            {
                if (ConstantsFiels.GetCongigurationList.Vehicles != null)
                {
                    VehicleLists = ConstantsFiels.GetCongigurationList.Vehicles;
                    // Both fields start as the same collection. Searching assigns a new collection
                    // to VehicleLists, so vehicleSearchList always keeps the full list to filter
                    // from.
                    vehicleSearchList = ConstantsFiels.GetCongigurationList.Vehicles;
                    // CommandOnVehicle builds a new Command on every read, so each vehicle gets
                    // its own instance.
                    VehicleLists.ToList().ForEach(s => { s.CommandForVehicleSelect = CommandOnVehicle; });
                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        #region variable
        string searchText;
        ObservableCollection<Vehicle> vehicleList;
        readonly ObservableCollection<Vehicle> vehicleSearchList;
        #endregion

        #region property
        public string SearchText
        {
            get => searchText;
            set
            {
                searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }
        public ObservableCollection<Vehicle> VehicleLists
        {
            get => vehicleList;
            set
            {
                vehicleList = value;
                OnPropertyChanged(nameof(VehicleLists));
            }
        }
        #endregion

        #region command
        /// <summary>
        /// The parameter must be a Vehicle; anything else makes the cast null and throws on
        /// vehicle.Id. Id and DeviceId overwrite the statics only when Id &gt; 0 and DeviceId has a
        /// value. Otherwise the earlier values stay.
        /// </summary>
        public static Command CommandOnVehicle => new Command(async (currentvehicledetail) =>
        {
            try
            {
                Vehicle vehicle = (currentvehicledetail as Vehicle);

                if (vehicle.Id > 0)
                {
                    ConstantsFiels.newVehicleId = vehicle.Id;
                }
                if (vehicle.DeviceId.HasValue)
                {
                    ConstantsFiels.newDeviceId = vehicle.DeviceId.Value;
                }
                ConstantsFiels.newVehicleName = vehicle.FullName;
                ConstantsFiels.newBatteryPercent = vehicle.BatteryPercent;
                ConstantsFiels.newBatteryLevel = vehicle.BatteryLevel;
                ConstantsFiels.CurrentdeviceHasCamera = vehicle.DeviceHasCamera;
                ConstantsFiels.Currentvehicle = vehicle;
                // If this request fails, the statics set above remain changed, but the page is not
                // switched.
                ConstantsFiels.IsArmed = (await GetVehicleServices.GetVehicleDetail(vehicle.Id).ConfigureAwait(true)).Vehicle.IsArmed;
                ConstantsFiels.CurrentdeviceHasBattery = vehicle.DeviceHasBattery;
                var IsGuide = Preferences.Get(InnovativeResource.InnovativeResource.IsGuideTour, false);
                Application.Current.MainPage = new MasterContainerPage();
                if (IsGuide == false)
                {
                    await PopupNavigation.Instance.PushAsync(new GuidePageWelcome()).ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        });
        #endregion
        /// <summary>
        /// Matching ignores case because both sides are lowercased; for example "civ" matches
        /// "Civic". Empty text matches every vehicle, since Contains("") is true.
        /// </summary>
        public void OnSerachClick(string searchText)
        {
            try
            {
                IEnumerable<Vehicle> matchingVehicles = vehicleSearchList.Where(x => x.FullName.ToLower().Contains(searchText.ToLower()));
                VehicleLists = new ObservableCollection<Vehicle>(matchingVehicles);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
    }
}
