/*
 * Holds the points array of a JSON reply as a plain list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorsaNor.Models
{
    public class GetPointsResponseModel
    {
        [JsonProperty("points")]
        public List<Point> Points { get; set; }
    }
}
