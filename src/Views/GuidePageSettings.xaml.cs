/*
 * Code-behind for a popup page whose layout comes entirely from its compiled XAML.
 */
using TorsaNor.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GuidePageSettings : PopupPage {

		public GuidePageSettings() {
			InitializeComponent();
		}
	}
}
