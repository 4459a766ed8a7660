/*
 * Pairs a vehicle id and name with a Command; nothing here is JSON-mapped.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace TorsaNor.Models
{
    public class VehicleModels
    {
        public int VehicleId { get; set; }

        public string VehicleName { get; set; }
        public Command CommandOnTap { get; set; }

    }
}
