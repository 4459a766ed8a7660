/*
 * Code-behind for a popup page whose constructor turns off iOS accessibility scaling of named font
 * sizes, then loads its compiled XAML layout.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using TorsaNor.Controls;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddUpdateContactPage: Rg.Plugins.Popup.Pages.PopupPage
    {
        public AddUpdateContactPage()
        {
            // The setting is set on the whole application, not only this page, and nothing here
            // restores it.
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
            InitializeComponent();
        }
    }
}
