/*
 * Shows a vehicle list whose rows are built in code, each showing the item's FullName in black,
 * medium-sized text. Selecting a row passes the Vehicle to vm.OnVehicleSelected. Tapping a row
 * then clears the selection, so the same row can be picked again. A tap on the settings element
 * flips a private flyout flag.
 */
using TorsaNor.ViewModels;
using TorsaNor.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContainerMenuPage : ContentView
    {
        private bool _isFlyoutOpen = false;
        
        public ContainerMenuPage()
        {
            // This runs before InitializeComponent and sets the flag on Application.Current, so it
            // applies to the whole app. Named font sizes on iOS, including the Medium size used in
            // each row, then ignore the user's accessibility text size.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            InitializeComponent();
            // The template runs once per row. Column 0 is a fixed 60 units wide and holds nothing,
            // and the -50 left margin pulls the row left. Together these leave the label about 10
            // units from the edge.
            VehicleListView.ItemTemplate = new DataTemplate(() =>
            {
                var cell = new ViewCell();
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(60) },
                        new ColumnDefinition{ Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },

                    Margin = new Thickness(-50, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.Start,
                    RowSpacing = 0,
                    BackgroundColor = Color.White,
                };

                var textLabel = new Label();
                textLabel.SetValue(Grid.ColumnProperty, 1);
                textLabel.HorizontalOptions = LayoutOptions.Start;
                textLabel.HorizontalTextAlignment = TextAlignment.Start;
                textLabel.SetBinding(Label.TextProperty, "FullName");
                textLabel.TextColor = Color.Black;
                textLabel.VerticalTextAlignment = TextAlignment.Center;
                textLabel.SetValue(Label.FontSizeProperty, Xamarin.Forms.Device.GetNamedSize(NamedSize.Medium, typeof(Label)));

                grid.Children.Add(textLabel);
                cell.View = grid;
                return cell;
            });
            vm.Navigation = Navigation;
            
            // Each tap toggles the flag rather than only closing the flyout, so two taps restore
            // its first value.
            settings.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => HideMenuList()) });
        }


        void VehicleListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem in VehicleListView_ItemTapped raises this handler again, this
            // time with no selected item.
            try
            {
                var vehicle = (Vehicle)e.SelectedItem;
                vm.OnVehicleSelected(vehicle).ConfigureAwait(true);
            }
            catch (NullReferenceException ex)
            {
                //When trying to unselect a selected ListView item the e.SelectedItem will
                //return null, and when casting null the exception is thrown.
                // Simple wrapping it in a try/catch works like expected
                System.Console.WriteLine(ex);
            }
            catch (InvalidOperationException ex) {
                System.Console.WriteLine(ex);
            }
        }

        void HideMenuList()
        {
            _isFlyoutOpen = !_isFlyoutOpen;           
        }

        void VehicleListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A null item means nothing was tapped, so the selection is left alone.
            if (e.Item == null)
                return;
            
            var listView = sender as ListView;
            if (listView != null)
            {
                //deselect
                listView.SelectedItem = null;
            }
        }
    }
}
