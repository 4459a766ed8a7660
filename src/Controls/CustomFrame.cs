using Xamarin.Forms;

namespace TorsaNor.Controls
{
    /// <summary>
    /// A frame whose corners are rounded one by one, e.g. CornerRadius="40,40,0,0".
    /// </summary>
    public class CustomFrame : Frame
    {
        // Registered under a name of its own: a page whose XAML is loaded at run time (AccountPage)
        // looks the CLR property up by this name, and "CornerRadius" finds both this one and Frame's
        // float one, so the page fails to load.
        public static new readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create("CornerRadii", typeof(CornerRadius), typeof(CustomFrame), default(CornerRadius));

        public new CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
