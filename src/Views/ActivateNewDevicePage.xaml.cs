/*
 * Defines a popup page that, when built, switches off iOS accessibility scaling of named font
 * sizes for the running app and then loads its compiled layout.
 */
namespace TorsaNor.Views {
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ActivateNewDevicePage : global::Rg.Plugins.Popup.Pages.PopupPage {
        
        public ActivateNewDevicePage() {
            // The setting acts on the current Application, so it affects the whole app, not just
            // this page, and it runs before InitializeComponent so the controls are built with it.
            global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(global::Xamarin.Forms.Application.Current.On<global::Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            this.InitializeComponent();
        }
    }
}
