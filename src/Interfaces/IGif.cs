/*
 * Contract for something that supplies a GIF image URL as a string.
 */
namespace TorsaNor.Interfaces
{
    public interface IGif
    {
        string GetGifImageUrl();
    }
}
