/*
 * Shows a popup page whose list rows lose their selection highlight after each tap.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using ListView = Xamarin.Forms.ListView;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NotificationsPage : PopupPage
	{
		public NotificationsPage()
		{
            // This sets the option on the whole application, not just this popup, and before the
            // XAML loads.
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
            InitializeComponent();
		}

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            var listView = sender as ListView;
            if (listView != null)
            {
                // Clearing the selection lets the same row be tapped again.
                listView.SelectedItem = null;
            }
        }
    }
}
