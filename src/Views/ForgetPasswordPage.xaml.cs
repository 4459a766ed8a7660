/*
 * Loads the forgotten-password page and passes this page's Navigation to vm, after switching off
 * iOS accessibility scaling for named font sizes across the whole application.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using TorsaNor.Controls;
using TorsaNor.Behaviors;
namespace TorsaNor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ForgetPasswordPage : ContentPage
	{
		public ForgetPasswordPage()
		{
			Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
			InitializeComponent ();
			// Runs after InitializeComponent, so vm must already be set once the XAML has loaded.
			vm.Navigation = this.Navigation;
		}
	}
}
