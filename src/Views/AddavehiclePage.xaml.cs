/*
 * Code-behind for a popup page built from compiled XAML, which switches off iOS accessibility
 * scaling of named font sizes before loading its layout.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddavehiclePage : PopupPage
    {
        public AddavehiclePage()
        {   
            // This setting applies to the whole current application, not only this page, and it is
            // set before InitializeComponent so it is already in place when the XAML loads.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Xamarin.Forms.Application.Current.On<iOS>(), false);
            InitializeComponent();
        }
    }
}
