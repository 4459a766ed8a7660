/*
 * Sends multipart form data in a PUT to the register mobile device URL and returns the reply text
 * from CommonAPIService. The URL is a fixed join of InnovativeResource.URI and
 * RegisterMobileDeviceKey, with no per-user part. The two caught exception types are logged and
 * turn into an empty string.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using TorsaNor.InnovativeResource;
using TorsaNor.Models;
using TorsaNor.Utilities;
using Newtonsoft.Json;

namespace TorsaNor.Services
{
    using InnovativeResource = TorsaNor.InnovativeResource.InnovativeResource;
    /// <summary>
    /// This class implements the Register Mobile Device Service
    /// </summary>
    public static class RegisterMobileDeviceService
    {
        /// <summary>
        /// Sends the request and gets Mobile device detail in return
        /// </summary>
        /// <param name="postData">Post API data.</param>
        public static async Task<string> PutRegisterMobileDeive(MultipartFormDataContent postData)
        {
            // Returned unchanged from both catch blocks, so an empty result may mean a logged
            // failure.
            string objresult = string.Empty;
            try
            {
                var Url = InnovativeResource.URI + InnovativeResource.RegisterMobileDeviceKey;
                var getRegisterMobileDevice = await CommonAPIService.PutServiceRequest(postData, new Uri(Url)).ConfigureAwait(true);
                objresult = getRegisterMobileDevice;
                return objresult;
            }
            catch (NullReferenceException ex)
            {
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
