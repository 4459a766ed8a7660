/*
 * Code-behind for a XAML page that turns off iOS accessibility scaling of named font sizes, passes
 * each search-bar text change to vm.OnSerachClick, and clears list selection after a tap.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToggleVehicle : ContentPage
    {
        public ToggleVehicle()
        {
            // Set on Application.Current, so it applies app-wide, not only to this page.
            Xamarin.Forms.Application.Current.On<iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
            InitializeComponent();

        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs on every keystroke with the full current text.
            vm.OnSerachClick(searchBar.Text);
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            var listView = sender as Xamarin.Forms.ListView;
            // Clearing SelectedItem removes the tapped row's highlight.
            if (listView != null)
                listView.SelectedItem = null;
        }
    }
}
