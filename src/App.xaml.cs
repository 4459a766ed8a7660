using TorsaNor.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

// Every page's XAML is compiled at build time, the two whose code-behind does not ask for it too.
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace TorsaNor
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            // A signed-in user starts on ConfigSetupPage, which routes by the stored credentials;
            // a new install or a signed-out user starts on the login page.
            if (Preferences.Get(InnovativeResource.InnovativeResource.IsLoginKey, InnovativeResource.InnovativeResource.DefaultValue) == InnovativeResource.InnovativeResource.IsLoginTrue)
            {
                MainPage = new ConfigSetupPage();
            }
            else
            {
                MainPage = new LoginPage();
            }
        }
    }
}
