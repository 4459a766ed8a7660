/*
 * Posts the form for a new vehicle to the add-vehicle address through CommonAPIService and returns
 * the reply text.
 */
using TorsaNor.Utilities;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorsaNor.Services
{
    public static class AddNewVehicleServices
    {
        /// <summary>
        /// Method to post a new vehicle
        /// </summary>
        public static async Task<string> PostAddavehicle(MultipartFormDataContent postData)
        {
            // Stays empty if an exception ends the request, so callers see an empty string on that
            // path.
            string objresult = string.Empty;
            try
            {
                Uri url = new Uri(InnovativeResource.InnovativeResource.URI + InnovativeResource.InnovativeResource.AddVehicleUrlKey);
                var response = await CommonAPIService.PostServiceRequest(postData, url).ConfigureAwait(true);
                objresult = (string)response;
                return objresult;
            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                // The failure is logged through HandleException.GlobalError, and the caller sees
                // it only as the empty result.
                HandleException.GlobalError(ex);
                return objresult;
            }
        }
    }
}
