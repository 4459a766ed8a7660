/*
 * Sets up the password-reset page by turning off iOS accessibility scaling of named font sizes
 * app-wide, loading the XAML and passing its Navigation to vm.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPasswordPage : ContentPage
    {
        public ResetPasswordPage()
        {
            // Applies to the whole application, not just this page, and runs before the XAML
            // loads.
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
            InitializeComponent();
            vm.Navigation = Navigation;
        }
    }
}
