/*
 * Code-behind for a popup page whose constructor only loads the layout compiled from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;

using TorsaNor.ViewModels;


namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuidePageEnd : PopupPage
    {
		public GuidePageEnd()
        {
			// Builds the XAML-declared controls, so named elements exist only after this call.
			InitializeComponent();
        }
    }
}
