using Xamarin.Forms;

namespace TorsaNor.Controls
{
    /// <summary>
    /// An editor drawn without the platform's border.
    /// </summary>
    public class CustomEditor : Editor
    {
    }
}
