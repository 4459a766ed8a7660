/*
 * Page that disables iOS accessibility scaling of named font sizes, loads its XAML, passes search
 * text to the view model and clears the list selection after each tap.
 */
using TorsaNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleListPage : ContentPage
    {
		public VehicleListPage()
        {
		    // Runs before InitializeComponent so named font sizes in this page's XAML resolve
		    // without scaling.
		    Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            InitializeComponent();
        }
		void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
		{
            // Sends the whole current text on every change, including an empty string when the
            // search bar is cleared.
            vm.OnSerachClick(searchBar.Text);
		}
        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            // Resetting the selection removes the highlight from the tapped row.
            if (sender is ListView listView)
                listView.SelectedItem = null;
        }
	}



}
