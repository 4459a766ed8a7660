using Xamarin.Forms;

namespace TorsaNor.Controls
{
    /// <summary>
    /// A date picker drawn without the platform's border.
    /// </summary>
    public class DatePickerCtrl : DatePicker
    {
    }
}
