/*
 * Pairs display text with an integer value, both read from JSON; GalleryResponseModel holds a list
 * of them.
 */
using Newtonsoft.Json;

namespace TorsaNor.Models
{
    public class EventSelectListItem
    {
        [JsonProperty("text")] 
        public string Text { get; set; }

        [JsonProperty("value")] 
        public int Value { get; set; }
    }
}
