/*
 * One gallery image read from JSON, with its received, event, source and thumbnail values all kept
 * as strings. It also holds two unmapped Xamarin.Forms commands for views to bind.
 */
using Newtonsoft.Json;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;

namespace TorsaNor.Models
{
    public class Image
    {
        [JsonProperty("received")]
        public string Received { get; set; }

        [JsonProperty("event")]
        public string Event { get; set; }

        [JsonProperty("source")]
        public string Source { get; set; }

        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }

        public Command CommandForShareImage { get; set; }

        public Command CommandForShowThumbnails { get; set; }
    }
}
