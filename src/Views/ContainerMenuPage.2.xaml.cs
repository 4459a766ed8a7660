using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorsaNor.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms.GoogleMaps;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContainerMenuPage : ContentView
    {
        public ContainerMenuPage()
        {
            InitializeComponent();
            // The template factory runs once per realized cell, so each row gets its own ViewCell,
            // Grid and Label; sharing instances across rows would not work.
            VehicleListView.ItemTemplate = new DataTemplate(() =>
            {
                var cell1 = new ViewCell();
                // The negative left margin pulls the row 50 units left, so the 60-wide first
                // column leaves only about 10 units of indent before the name.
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
                // Column 1 sizes to the label's text; column 2 stays empty.
                textLabel.SetValue(Grid.ColumnProperty, 1);
                textLabel.HorizontalOptions = LayoutOptions.Start;
                textLabel.HorizontalTextAlignment = TextAlignment.Start;
                // Binds to each item's FullName, so items without that property show a blank row.
                textLabel.SetBinding(Label.TextProperty, "FullName");
                textLabel.TextColor = Color.Black;
                textLabel.VerticalTextAlignment = TextAlignment.Center;
                textLabel.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Medium, typeof(Label)));

                grid.Children.Add(textLabel);
                cell1.View = grid;
                return cell1;
            });
        }
    }
}
