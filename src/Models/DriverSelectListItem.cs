using Newtonsoft.Json;

namespace TorsaNor.Models
{
    /// <summary>
    /// A text and value pair for a driver list.
    /// </summary>
    public class DriverSelectListItem
    {
        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("value")]
        public int Value { get; set; }
    }
}
