/*
 * Plain data classes that Newtonsoft.Json fills from server JSON using the key in each
 * JsonProperty attribute. The trip response wraps an observable collection of trip groups. Each
 * trip adds a command and two display flags that carry no attribute, so they take the views'
 * values rather than a named server key.
 */
using Xamarin.Forms;
using Newtonsoft.Json;

namespace TorsaNor.Models
{
    public class TripsResponseModel
    {
        /// <summary>
        /// Being an ObservableCollection, bound lists see items added or removed later; it stays
        /// null if the key is absent.
        /// </summary>
        [JsonProperty("tripGroups")]
        public System.Collections.ObjectModel.ObservableCollection<TripGroup> TripGroups { get; set; }
    }

    public class TripsModel
    {
        /// <summary>
        /// Distance, duration and the times stay strings exactly as sent; nothing here parses or
        /// checks them.
        /// </summary>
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

        [JsonProperty("dateOn")]
        public string DateOn { get; set; }

        public Command CommandForTripPlayBack { get; set; }

        public bool IsDriverNameVisible { get; set; }
        /// <summary>
        /// Starts false, so a trip is a normal row until a header is marked.
        /// </summary>
        public bool IsDateHeader { get; set; } = false;

    }
}
