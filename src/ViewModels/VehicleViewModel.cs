namespace TorsaNor.ViewModels
{
    public class VehicleViewModel : BaseViewModel
    {
    }
}
