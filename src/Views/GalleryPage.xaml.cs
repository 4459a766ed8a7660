/*
 * Code-behind for a Rg.Plugins.Popup page that turns off an app-wide iOS font setting, then loads
 * its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;

namespace TorsaNor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GalleryPage : PopupPage
    {
		#region Contructor
        public GalleryPage()
        {
            // This is set on the whole Application, not just this page, so named font sizes on iOS
            // stop following accessibility text scaling.
            Xamarin.Forms.Application.Current.On<iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
            InitializeComponent();
        }
		#endregion
    }
}
