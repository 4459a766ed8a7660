/*
 * Popup page whose constructor changes an iOS font setting, loads its XAML, then passes its
 * Navigation to vm.
 */
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MorePage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public MorePage()
        {
            // Set on Application.Current, so named font sizes stop following iOS accessibility
            // scaling across the whole app.
            Xamarin.Forms.Application.Current.On<iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
            InitializeComponent();
            vm.Navigation = Navigation;
        }
    }
}
