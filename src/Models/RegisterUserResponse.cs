/*
 * Wraps the user object returned by UserRegistrationService's registration call.
 */
using Newtonsoft.Json;

namespace TorsaNor.Models
{
    public class RegisterUserResponse
    {
        [JsonProperty("user")]
        public User User { get; set; }
    }
}
