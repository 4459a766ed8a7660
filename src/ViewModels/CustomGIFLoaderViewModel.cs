#region Import 

using TorsaNor.Views;
#endregion

namespace TorsaNor.ViewModels
{
    /// <summary>
    /// View model for the GIF loader.
    /// </summary>
    class CustomGIFLoaderViewModel
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public CustomGIFLoaderViewModel() { }
    }
}
