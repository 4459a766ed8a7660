using Xamarin.Forms;

namespace TorsaNor.Controls
{
    /// <summary>
    /// A label drawn by the platform's own renderer.
    /// </summary>
    public class CustomLabel : Label
    {
    }
}
