/*
 * Defines a popup page whose content comes entirely from its compiled XAML.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuidePageMore : PopupPage
    {
        public GuidePageMore()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
