/*
 * Models for a single vehicle, the response that wraps one vehicle with device and driver select
 * lists, and a zone record. Json.NET fills mapped fields through JsonProperty keys. The two
 * Command properties and the colour carry no attribute.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace TorsaNor.Models
{
    public class Vehicle
    {
        [JsonProperty("dealershipName")]
        public string DealershipName { get; set; }

        [JsonProperty("dealershipServicePhone")]
        public string DealershipServicePhone { get; set; }

        [JsonProperty("dealershipServiceWebsite")]
        public string DealershipServiceWebsite { get; set; }

        [JsonProperty("deviceHasCamera")]
        public bool DeviceHasCamera { get; set; }

        [JsonProperty("deviceHasBattery")]
        public bool DeviceHasBattery { get; set; }

        /// <summary>
        /// Nullable, so a null or missing deviceId stays null instead of becoming 0.
        /// </summary>
        [JsonProperty("deviceId")]
        public int? DeviceId { get; set; }

        /// <summary>
        /// BatteryPercent and BatteryLevel come from separate keys; nothing here converts one into
        /// the other.
        /// </summary>
        [JsonProperty("batteryPercent")]
        public string BatteryPercent { get; set; }

        [JsonProperty("batteryLevel")]
        public int BatteryLevel { get; set; }

        [JsonProperty("fullName")]
        public string FullName { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("make")]
        public string Make { get; set; }

        [JsonProperty("model")]
        public string Model { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("vin")]
        public string Vin { get; set; }

        /// <summary>
        /// Year is nullable for the same reason: a missing year stays null rather than becoming 0.
        /// </summary>
        [JsonProperty("year")]
        public int? Year { get; set; }
        /// <summary>
        /// Has no JsonProperty attribute; other code assigns it.
        /// </summary>
        public Command CommandForVehicleSelect { get; set; }

        /// <summary>
        /// Stays null when driverIds is absent, so check it before enumerating.
        /// </summary>
        [JsonProperty("driverIds")]
        public List<int> DriverIds { get; set; }

        /// <summary>
        /// Decimal keeps fractional odometer readings exact; null means no reading was sent.
        /// </summary>
        [JsonProperty("odometer")]
        public decimal? Odometer { get; set; }

        [JsonProperty("isArmed")]
        public bool IsArmed { get; set; }

        /// <summary>
        /// FramColor has no JSON key.
        /// </summary>
        public Color FramColor { get; set; }

        public Command CommandForOpenVehDetail { get; set; }
    }

    public class VehicleResponseModel
    {
        /// <summary>
        /// DeviceSelectListItems and DriverSelectListItems arrive alongside the vehicle in the same
        /// response.
        /// </summary>
        [JsonProperty("deviceSelectListItems")]
        public List<DeviceSelectListItem> DeviceSelectListItems { get; set; }

        [JsonProperty("driverSelectListItems")]
        public List<DriverSelectListItem> DriverSelectListItems { get; set; }

        [JsonProperty("vehicle")]
        public Vehicle Vehicle { get; set; }
    }

    public class Zone
    {
        [JsonProperty("countryId")]
        public int CountryId { get; set; }

        /// <summary>
        /// Id is a short, so any JSON value outside −32768 to 32767 makes deserialization fail.
        /// </summary>
        [JsonProperty("id")]
        public short Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
