/*
 * Shows a popup page that turns off iOS accessibility scaling for named font sizes, then builds
 * its compiled XAML layout.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class FeedbackPage : PopupPage
    {    
            public FeedbackPage ()
            {
                // Applies to the whole current application, not only this page, and runs before
                // the layout is built.
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes (Application.Current.On<iOS> (), false);
                
                InitializeComponent();
            }
    }
}
