/*
 * One geographic point read from JSON. Its description color is kept as a string, and latitude and
 * longitude are doubles.
 */
using Newtonsoft.Json;

namespace TorsaNor.Models
{
    public class Point
    {
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("descriptionColor")]
        public string DescriptionColor { get; set; }

        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }
    }
}
