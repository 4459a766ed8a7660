/*
 * Wraps the notifications array of a JSON reply in an observable collection for binding.
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace TorsaNor.Models
{
    public class GetNotificationResponseModel
    {
        [JsonProperty("notifications")]
        public ObservableCollection<Notification> Notifications { get; set; }
    }
}
