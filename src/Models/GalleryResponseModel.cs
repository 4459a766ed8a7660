/*
 * Carries a gallery reply read from JSON: the event choices and the images. Both are
 * ObservableCollection so that bound views see items added or removed.
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace TorsaNor.Models
{
    public class GalleryResponseModel
    {
        [JsonProperty("eventSelectListItems")]
        public ObservableCollection<EventSelectListItem> EventSelectListItems { get; set; }

        [JsonProperty("images")]
        public ObservableCollection<Image> Images { get; set; }
    }
}
