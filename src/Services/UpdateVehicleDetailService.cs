/*
 * Sends multipart form data in a PUT to the vehicle update URL for the given vehicleId and returns
 * the reply text. The id comes in as a parameter rather than from shared state.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using TorsaNor.InnovativeResource;
using TorsaNor.Utilities;

namespace TorsaNor.Services
{
    using InnovativeResource = TorsaNor.InnovativeResource.InnovativeResource;
    /// <summary>
    /// This class implements the  UpdateVehicleDetailService
    /// </summary>
    public static class UpdateVehicleDetailService
    {
        /// <summary>
        /// Sends the request and gets the detail of Update Vehicle in return
        /// </summary>
        /// <param name="postData">Post API data.</param>
        public static async Task<string> PutVehicleUpdate(MultipartFormDataContent postData, int vehicleId)
        {
            string objresult = string.Empty;
            try
            {
                // vehicleId is appended straight after UpdateVehicleUrlKey, so 3 makes the URL end
                // in 3.
                var putUrl = new Uri(InnovativeResource.URI + InnovativeResource.UpdateVehicleUrlKey + vehicleId);
                var updatevehicle = await CommonAPIService.PutServiceRequest(postData, putUrl).ConfigureAwait(true);
                objresult = updatevehicle;
                return objresult;
            }
            catch (NullReferenceException ex)
            {
                // Only these two exception types are logged, and each one returns an empty string.
                HandleException.GlobalError(ex);
                return objresult;
            }
            catch (InvalidOperationException ex)
            {
                HandleException.GlobalError(ex);
                return objresult;
            }
        }
    }
}
