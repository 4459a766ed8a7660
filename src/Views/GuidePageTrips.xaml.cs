/*
 * Code-behind for a popup page whose layout is declared in XAML and compiled at build time.
 */
using TorsaNor.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuidePageTrips : PopupPage
    {
        public GuidePageTrips()
        {
            // Builds the elements declared in XAML; they cannot be used before this call.
            InitializeComponent();
        }
    }
}
