/*
 * Wraps a Xamarin.Forms ImageSource so that an image can be bound from a list.
 */
using Xamarin.Forms;

namespace TorsaNor.Models
{
    public  class ImageModel
    {
        public ImageSource ImageUrl { get; set; }
    }
}
