/*
 * A popup page that turns off iOS accessibility scaling of named font sizes for the whole app,
 * then loads its compiled XAML.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using TorsaNor.ViewModels;
using TorsaNor.Models;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserRegistrationPage : PopupPage
    {
        public UserRegistrationPage()
        {
            // This is set before InitializeComponent so it is already in effect when the XAML's
            // controls are built.
            Xamarin.Forms.Application.Current.On<iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
            InitializeComponent();
        }
    }
}
