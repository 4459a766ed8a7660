/*
 * Top-level shape of the configuration reply that GetUserConfigurationService deserializes: one
 * account and one user, plus contacts, devices and vehicles as observable collections. When the
 * call fails, the service returns a fresh instance, so all five properties stay null.
 */
using Newtonsoft.Json;
using TorsaNor.Views;
using System.Collections.ObjectModel;

namespace TorsaNor.Models
{
    public class GetConfigurationResponseModel
    {
        [JsonProperty("account")]
        public Account Account { get; set; }

        [JsonProperty("contacts")]
        public ObservableCollection<Contact> Contacts { get; set; }

        [JsonProperty("devices")]
        public ObservableCollection<Device> Devices { get; set; }

        [JsonProperty("user")]
        public User User { get; set; }

        [JsonProperty("vehicles")]
        public ObservableCollection<Vehicle> Vehicles { get; set; }
    }
}
