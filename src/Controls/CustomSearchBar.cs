using Xamarin.Forms;

namespace TorsaNor.Controls
{
    /// <summary>
    /// A search bar drawn without the platform's border.
    /// </summary>
    public class CustomSearchBar : SearchBar
    {
    }
}
