/*
 * Code-behind for a popup page whose content is defined entirely in its compiled XAML.
 */
using TorsaNor.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuidePageProfile : PopupPage
    {
        public GuidePageProfile()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
