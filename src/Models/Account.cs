/*
 * Holds account settings that Newtonsoft.Json reads from camelCase keys.
 * GetConfigurationResponseModel carries one of these as its account entry.
 */
using Newtonsoft.Json;

namespace TorsaNor.Models
{
    public class Account
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("isDealership")]
        public bool IsDealership { get; set; }

        [JsonProperty("notificationsEndAt")]
        public string NotificationsEndAt { get; set; }

        [JsonProperty("notificationsStartAt")]
        public string NotificationsStartAt { get; set; }

        /// <summary>
        /// Nullable, so a null or absent speedLimit in the JSON leaves this null instead of zero.
        /// </summary>
        [JsonProperty("speedLimit")]
        public int? SpeedLimit { get; set; }

        [JsonProperty("speedMultiplier")]
        public double SpeedMultiplier { get; set; }

        [JsonProperty("unitOfSpeedAbbreviation")]
        public string UnitOfSpeedAbbreviation { get; set; }
    }
}
