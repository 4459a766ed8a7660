namespace TorsaNor.ViewModels
{
    public class VehicleListViewModel : BaseViewModel
    {
        public void OnSerachClick(string text)
        {
        }
    }
}
