/*
 * Fetches one vehicle's details by id and deserializes the JSON reply into a VehicleResponseModel.
 * The URL is InnovativeResource.URI plus vehicleUrl1 with the id appended, so id 42 makes it end
 * in 42. Handled failures return a new, empty model rather than null.
 */
using System;
using System.Threading.Tasks;
using TorsaNor.InnovativeResource;
using TorsaNor.Models;
using TorsaNor.Utilities;
using Newtonsoft.Json;

namespace TorsaNor.Services
{
    using InnovativeResource = TorsaNor.InnovativeResource.InnovativeResource;
    /// <summary>
    ///    This class handles the  GetVehicleServices
    /// </summary>
    public static class GetVehicleServices
    {
        /// <summary>
        /// Sends the request and gets the vehicle detail in return
        /// </summary>
        /// <returns>The vehicle detail.</returns>
        public static async Task<VehicleResponseModel> GetVehicleDetail(int vehicleId)
        {
            // Built first so that a failed call still returns an object whose properties keep
            // their defaults.
            var vehicleResponseModel = new VehicleResponseModel();
            try
            {
                var vehicleUrl = InnovativeResource.URI + InnovativeResource.vehicleUrl1 + vehicleId;
                var getVehicleResponse = await CommonAPIService.GetServiceRequest(new Uri(vehicleUrl)).ConfigureAwait(true);
                // The reply text is parsed only when the shared Helper.IsStatusCode flag is true
                // after the request.
                if (Helper.IsStatusCode)
                {
                    vehicleResponseModel = JsonConvert.DeserializeObject<VehicleResponseModel>(getVehicleResponse);
                }
                else
                {
                    return vehicleResponseModel;
                }
                return vehicleResponseModel;
            }
            catch (NullReferenceException ex)
            {
                // Logs and swallows just these two exception types; any other type reaches the
                // caller.
                HandleException.GlobalError(ex);
                return vehicleResponseModel;
            }
            catch (InvalidOperationException ex)
            {
                HandleException.GlobalError(ex);
                return vehicleResponseModel;
            }
        }
    }
}
