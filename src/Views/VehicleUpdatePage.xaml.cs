/*
 * Popup page that hands the given vehicle to VehicleUpdateViewModel, turns off iOS scaling of
 * named font sizes, then loads its compiled XAML.
 */
using TorsaNor.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using TorsaNor.Models;
using TorsaNor.Controls;
using Xamarin.Essentials;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleUpdatePage : PopupPage
    {
        public VehicleUpdatePage(Vehicle vehicle)
        {
            // The property is static, so it is shared across instances, and each new page replaces
            // the vehicle set by any earlier one.
            VehicleUpdateViewModel.SelectedVehicle = vehicle;
            // This changes the setting on the whole application, not just this page.
            Xamarin.Forms.Application.Current.On<iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
            InitializeComponent();
        }
    }
}
