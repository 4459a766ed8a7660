/*
 * Pairs a device id with a full name, both read from JSON.
 */
using Newtonsoft.Json;

namespace TorsaNor.Models
{
    public class PendingVehicle
    {
        [JsonProperty("deviceId")]
        public int DeviceId { get; set; }

        [JsonProperty("fullName")]
        public string FullName { get; set; }
    }
}
