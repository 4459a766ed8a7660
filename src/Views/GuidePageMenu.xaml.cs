/*
 * Popup page whose layout comes from compiled XAML.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GuidePageMenu : PopupPage {
		public GuidePageMenu() {
			// Builds the XAML-declared controls before use.
			this.InitializeComponent();
		}
	}
}
