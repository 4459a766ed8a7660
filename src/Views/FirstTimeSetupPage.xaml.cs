/*
 * Code-behind for a setup page: it disables iOS named-font accessibility scaling, builds the XAML,
 * hands the page's navigation to the view model, and switches each time picker to a
 * resource-defined format on focus.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using TorsaNor.Controls;
using TorsaNor.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstTimeSetupPage : ContentPage
    {   
        public FirstTimeSetupPage()
        {
            // The setting is applied to Application.Current, so it affects the whole app, not just
            // this page.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            InitializeComponent();
            vm.Navigation = this.Navigation;
        }

        private void FromTime_Focused(object sender, FocusEventArgs e)
        {
            // The resource format is applied only once the picker is focused.
            FromTime.Format = InnovativeResource.InnovativeResource.TimeFormatKey; 
        }

        private void ToTime_Focused(object sender, FocusEventArgs e)
        {
            ToTime.Format = InnovativeResource.InnovativeResource.TimeFormatKey;
        }
    }
}
