using Newtonsoft.Json;
using Xamarin.Forms;

namespace TorsaNor.Models
{
    /// <summary>
    /// An emergency contact of the account, with the edit command the app assigns after reading the JSON.
    /// </summary>
    public class Contact
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        public Command CommandForUpdateContact { get; set; }
    }
}
