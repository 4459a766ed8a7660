/*
 * Code-behind for a popup page whose constructor turns off iOS accessibility scaling of named font
 * sizes, then loads the compiled XAML layout.
 */
using TorsaNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehiclesPage : PopupPage
    {
        public VehiclesPage()
        {
            // The setting is made on the shared Application object, so it applies across the app
            // and not only to this popup.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Xamarin.Forms.Application.Current.On<iOS>(), false);
            InitializeComponent();
        }
    }
}
