/*
 * Popup page that, when constructed, shows in a label the preference stored under the FcmToken
 * key, or a default if none is saved.
 */
using TorsaNor.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : PopupPage
    {
        public HelpPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates lblFCMToken from the XAML.
            // Preferences.Get returns DefaultValue when the key is absent.
            lblFCMToken.Text = Preferences.Get(InnovativeResource.InnovativeResource.FcmToken, InnovativeResource.InnovativeResource.DefaultValue);
        }
    }
}
