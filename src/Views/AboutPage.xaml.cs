/*
 * Shows the about screen as a popup page, with iOS accessibility scaling of named font sizes
 * turned off.
 */
using TorsaNor.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : PopupPage
    {

        public AboutPage()
        {

            // This setting is application-wide; it comes before InitializeComponent so the named
            // font sizes in this page's XAML are resolved without scaling.
            Application.Current.On<iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
            InitializeComponent();
        }

    }
}
