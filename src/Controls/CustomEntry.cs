using Xamarin.Forms;

namespace TorsaNor.Controls
{
    /// <summary>
    /// An entry drawn without the platform's border.
    /// </summary>
    public class CustomEntry : Entry
    {
    }
}
