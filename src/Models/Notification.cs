/*
 * One notification read from JSON: id, read state, message and received time as a string. It also
 * holds three view-side members with no JSON mapping: a command, a visibility flag and a
 * Xamarin.Forms color.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace TorsaNor.Models
{
    public class Notification
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("isRead")]
        public bool IsRead { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("receivedAt")]
        public string ReceivedAt { get; set; }

        public Command CommandForShowNotification { get; set; }

        public bool IsVisibleMessageRead { get; set; }
        public Color NotificationColor { get; set; }
    }
}
