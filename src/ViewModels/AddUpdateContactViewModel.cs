using TorsaNor.Models;

namespace TorsaNor.ViewModels
{
    public class AddUpdateContactViewModel : BaseViewModel
    {
        public static Contact CurrentContactDetail { get; set; }
    }
}
