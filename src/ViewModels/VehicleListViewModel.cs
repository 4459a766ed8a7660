using TorsaNor.Models;
using TorsaNor.Utilities;
using TorsaNor.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace TorsaNor.ViewModels
{
    /// <summary>
    /// View model of the vehicle list opened from the menu header: the configuration's vehicles,
    /// filtered by the search bar. A tap on a vehicle makes it current exactly as the vehicle
    /// choice after sign-in does; cancel goes back to the dashboard with the current vehicle kept.
    /// </summary>
    public class VehicleListViewModel : BaseViewModel
    {
        public VehicleListViewModel()
        {
            try
            {
                if (ConstantsFiels.GetCongigurationList.Vehicles != null)
                {
                    VehicleList = ConstantsFiels.GetCongigurationList.Vehicles;
                    vehicleSearchList = ConstantsFiels.GetCongigurationList.Vehicles;
                    VehicleList.ToList().ForEach(s => { s.CommandForVehicleSelect = ToggleVehicleViewModel.CommandOnVehicle; });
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
        Command cmdForCancel;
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
                // The menu header replaced the main page by this list, so cancel builds the
                // dashboard again for the vehicle that is still current.
                return cmdForCancel ?? (cmdForCancel = new Command(() =>
                {
                    try
                    {
                        Application.Current.MainPage = new MasterContainerPage();
                    }
                    catch (Exception ex)
                    {
                        HandleException.GlobalError(ex);
                    }
                }));
            }
        }
        #endregion
        public void OnSerachClick(string searchText)
        {
            try
            {
                IEnumerable<Vehicle> sortedVehicleList = vehicleSearchList.Where(x => x.FullName.ToLower().Contains(searchText.ToString().ToLower()));
                VehicleList = new ObservableCollection<Vehicle>(sortedVehicleList);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
    }
}
