/*
 * Builds the login page: it turns off iOS accessibility scaling for named font sizes, loads the
 * XAML layout, then gives vm the page's Navigation.
 */
using TorsaNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        #region Constructor
        public LoginPage()
        {
            // This is set on Application.Current, so it affects the whole app rather than just
            // this page.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            InitializeComponent();
            vm.Navigation = Navigation;
        }
        #endregion
    }
}
