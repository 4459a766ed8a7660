/*
 * Code-behind for a popup page that turns off iOS accessibility scaling of named font sizes for
 * the whole app, then builds the page from its XAML.
 */
using Rg.Plugins.Popup.Pages;

namespace TorsaNor.Views
{
    using TorsaNor.Models;
    using TorsaNor.Services;
    using TorsaNor.ViewModels;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : PopupPage
    {
        public ProfilePage()
        {
            // Runs before InitializeComponent so the XAML's named font sizes are resolved with
            // scaling already off.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            InitializeComponent();
        }
    }
}
