using TorsaNor.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterContainerPage : ContentPage
    {
        private const float FlyoutCornerRadius = 25;
        private uint flyoutSpeed = 200;
        private bool isFlyoutOpen;
        private double scale;
        private double pagePositionX;
        // This is the length of flyout page that'll be translated
        private double flyoutTranslationX;
        public MasterContainerPage()
        {
            // This stops iOS accessibility scaling for named font sizes across the whole app, not
            // just this page.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            InitializeComponent();
            scale = MainContent.Scale;
            pagePositionX = MainContent.TranslationX;
            MainContent.SizeChanged += OnMainContentSizeChanged;
            // This is a static event: the newest page, the one shown, takes it over, so an
            // earlier page is neither kept reachable nor toggled.
            ContainerMainViewModel.hideFlyoutMenu = ToggleFlyout;
        }

        private void OnMainContentSizeChanged(object sender, EventArgs e)
        {
            // This method is called when the app is started, so we remove the 
            // handler here to avoid calling it later again.
            MainContent.SizeChanged -= OnMainContentSizeChanged;

            // Runs once, on the first size change: the menu slides out by three quarters of the
            // width. For example, a 400-wide page moves 300 to the side.
            flyoutTranslationX = MainContent.Width * 0.75;

            // In case the flyout container only has one child which is a layout,
            // for example a stacklayout, verticalstacklayout..., we can adjust
            // the padding in 'Portrait' mode for slide out menu item
            if (Flyout.Children.Count == 1 && Flyout.Children[0] is Layout flyout)
            {
                // The right padding is 20% of the flyout width, so the menu items stay inside the
                // 80% that is left visible. For example, a width of 400 gives 80.
                double padding = this.Flyout.Width - this.Flyout.Width * 0.8;
                flyout.Padding = new Thickness(0, 0, padding, 0);
            }
        }

        private void OnToggleMenu(object sender, EventArgs e)
        {
            //Toggle Flyout if flyout is pressed
            ToggleFlyout();
        }

        private void FlyoutClose(object sender, SwipedEventArgs e)
        { 
            if (isFlyoutOpen)
            {
                ToggleFlyout();
            }
        }
        private void FlyoutOpen(object sender, SwipedEventArgs e)
        {
            if (!isFlyoutOpen)
            {
                ToggleFlyout();
            }
        }

        private void ToggleFlyout()
        {
            if (isFlyoutOpen)
            {
                // When the flyout is open, we scale the main content page
                // and move it back to center position
                MainContent.ScaleXTo(scale, flyoutSpeed);
                MainContent.TranslateTo(pagePositionX, Flyout.TranslationY, flyoutSpeed);
                MainContent.CornerRadius = 0;
            }
            else
            {
                // Only the X axis is scaled (to 90%), so the page narrows but keeps its full
                // height.
                MainContent.ScaleXTo(scale * 0.9, flyoutSpeed);
                MainContent.TranslateTo(Flyout.TranslationX + flyoutTranslationX, Flyout.TranslationY,  flyoutSpeed);
                MainContent.CornerRadius = FlyoutCornerRadius;
            }

            // The flag flips right away, before the animations finish, because TranslateTo and
            // ScaleXTo are not awaited. A second toggle during an animation starts the opposite
            // animation at once.
            isFlyoutOpen = !isFlyoutOpen;
        }
    }
}
