/*
 * Code-behind for a compiled-XAML page that only loads its markup.
 */
using TorsaNor.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuidePageWelcome
    {
        public GuidePageWelcome()
        {
            // Creates the elements declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
