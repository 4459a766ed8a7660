using TorsaNor.Models;

namespace TorsaNor.ViewModels
{
    public class VehicleUpdateViewModel : BaseViewModel
    {
        public static Vehicle SelectedVehicle { get; set; }
    }
}
