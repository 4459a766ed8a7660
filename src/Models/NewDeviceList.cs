/*
 * Holds one text and integer value pair read from the JSON keys text and value.
 */
using Newtonsoft.Json;

namespace TorsaNor.Models
{
    public class NewDeviceList
    {
        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("value")]
        public int Value { get; set; }
    }
}
