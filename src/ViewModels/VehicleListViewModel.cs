using TorsaNor.Models;
using TorsaNor.Views;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace TorsaNor.ViewModels
{
    /// <summary>
    /// The vehicle list opened from the menu header: the vehicle choice after sign-in under the
    /// names this page binds, and a cancel back to the dashboard with the current vehicle kept.
    /// </summary>
    public class VehicleListViewModel : ToggleVehicleViewModel
    {
        public VehicleListViewModel()
        {
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(VehicleLists))
                {
                    OnPropertyChanged(nameof(VehicleList));
                }
            };
            // The menu header replaced the main page by this list, so cancel builds the dashboard again.
            CommandForCancel = new Command(() => Application.Current.MainPage = new MasterContainerPage());
        }

        public ObservableCollection<Vehicle> VehicleList => VehicleLists;

        public Command CommandForCancel { get; }
    }
}
