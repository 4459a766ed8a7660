using Newtonsoft.Json;

namespace TorsaNor.Models
{
    /// <summary>
    /// The last known fix of a device.
    /// </summary>
    public class DeviceLocationResponseModel
    {
        [JsonProperty("device")]
        public Device Device { get; set; }
    }
}
