/*
 * One trip read from JSON. Distance, duration, start and end addresses and start and end times are
 * all held as strings, and only the id is an integer. TripGroup gathers trips under a date.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace TorsaNor.Models
{
    public class Trip
    {
        [JsonProperty("distance")]
        public string Distance { get; set; }

        [JsonProperty("driver")]
        public string Driver { get; set; }

        [JsonProperty("duration")]
        public string Duration { get; set; }

        [JsonProperty("endAddress")]
        public string EndAddress { get; set; }

        [JsonProperty("endAt")]
        public string EndAt { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("startAddress")]
        public string StartAddress { get; set; }

        [JsonProperty("startAt")]
        public string StartAt { get; set; }

        /// <summary>
        /// Has no JsonProperty mapping, like the flag below. It gives each trip its own command for
        /// a view to bind.
        /// </summary>
        public Command CommandForTripPlayBack { get; set; }

        /// <summary>
        /// View-side flag kept apart from the JSON fields.
        /// </summary>
        public bool IsDriverNameVisible { get; set; }
    }
}
