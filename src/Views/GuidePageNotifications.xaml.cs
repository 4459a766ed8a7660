/*
 * Popup page whose layout lives entirely in its compiled XAML, with no code-behind logic.
 */
using TorsaNor.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuidePageNotifications : PopupPage
    {
        public GuidePageNotifications()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
