using Xamarin.Forms;

namespace TorsaNor.Controls
{
    /// <summary>
    /// A frame whose corners are rounded one by one, e.g. CornerRadius="40,40,0,0".
    /// </summary>
    public class CustomFrame : Frame
    {
        public static new readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(CustomFrame), default(CornerRadius));

        public new CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
