/*
 * Groups trips under one date string from the dateOn key, in an observable collection for binding.
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace TorsaNor.Models
{
    public class TripGroup
    {
        [JsonProperty("dateOn")]
        public string DateOn { get; set; }

        [JsonProperty("trips")]
        public ObservableCollection<Trip> Trips { get; set; }
    }
}
