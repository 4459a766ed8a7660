/*
 * Defines a popup page whose constructor switches off iOS accessibility scaling of named font
 * sizes app-wide, then loads its compiled XAML layout.
 */
using TorsaNor.ViewModels;
using TorsaNor.Models;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;


namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TripsPage : PopupPage
    {
        public TripsPage()
        {
            // using for all ios version smallertitle
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);

            // Runs after that setting, so named font sizes in this page's XAML are sized without
            // scaling.
            InitializeComponent();
        }
    }
}
