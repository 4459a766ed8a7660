/*
 * A popup page whose content comes entirely from its compiled XAML markup.
 */
using TorsaNor.ViewModels;

using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace TorsaNor.Views
{    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuidePageGallery : PopupPage
    {
        public GuidePageGallery()
        {
            // Builds the XAML-declared controls; without this call the popup shows nothing.
            InitializeComponent();
        }
    }
}
