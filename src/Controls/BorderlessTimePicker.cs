using Xamarin.Forms;

namespace TorsaNor.Controls
{
    /// <summary>
    /// A time picker drawn without the platform's border.
    /// </summary>
    public class BorderlessTimePicker : TimePicker
    {
    }
}
