using Newtonsoft.Json;

namespace TorsaNor.Models
{
    /// <summary>
    /// A tracking device of the account and its last known fix.
    /// </summary>
    public class Device
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("imei")]
        public string Imei { get; set; }

        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }

        [JsonProperty("receivedAt")]
        public string ReceivedAt { get; set; }

        [JsonProperty("receivedAtPrecise")]
        public string ReceivedAtPrecise { get; set; }
    }
}
