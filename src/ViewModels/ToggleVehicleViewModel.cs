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
                    vehicleSearchList = ConstantsFiels.GetCongigurationList.Vehicles;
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
        public static Command CommandOnVehicle => new Command(async (currentvehicledetail) =>
        {
            try
            {
                Vehicle data = (currentvehicledetail as Vehicle);

                if (data.Id > 0)
                {
                    ConstantsFiels.newVehicleId = data.Id;
                }
                if (data.DeviceId.HasValue)
                {
                    ConstantsFiels.newDeviceId = data.DeviceId.Value;
                }
                ConstantsFiels.newVehicleName = data.FullName;
                ConstantsFiels.newBatteryPercent = data.BatteryPercent;
                ConstantsFiels.newBatteryLevel = data.BatteryLevel;
                ConstantsFiels.CurrentdeviceHasCamera = data.DeviceHasCamera;
                ConstantsFiels.Currentvehicle = data;
                ConstantsFiels.IsArmed = (await GetVehicleServices.GetVehicleDetail(data.Id).ConfigureAwait(true)).Vehicle.IsArmed;
                ConstantsFiels.CurrentdeviceHasBattery = data.DeviceHasBattery;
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
        public void OnSerachClick(string searchText)
        {
            try
            {
                IEnumerable<Vehicle> sortedVehicleList = vehicleSearchList.Where(x => x.FullName.ToLower().Contains(searchText.ToString().ToLower()));
                VehicleLists = new ObservableCollection<Vehicle>(sortedVehicleList);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
    }
}
