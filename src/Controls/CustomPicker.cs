using Xamarin.Forms;

namespace TorsaNor.Controls
{
    /// <summary>
    /// A picker with a placeholder shown while nothing is picked.
    /// </summary>
    public class CustomPicker : Picker
    {
        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(CustomPicker), default(string));

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }
    }
}
