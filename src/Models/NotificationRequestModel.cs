/*
 * Carries a list of integer ids, serialized under the JSON key ids.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorsaNor.Models
{
    public class NotificationRequestModel
    {
        [JsonProperty("ids")]
        public List<int> Ids { get; set; }

    }
}
