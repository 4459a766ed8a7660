using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace TorsaNor.Models
{
    /// <summary>
    /// The devices waiting to be attached to a vehicle during the first-time setup.
    /// </summary>
    public class CompletesetupResponseModel
    {
        [JsonProperty("pendingVehicles")]
        public ObservableCollection<PendingVehicle> PendingVehicles { get; set; }
    }
}
