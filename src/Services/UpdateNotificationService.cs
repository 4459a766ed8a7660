using System;
using System.Net.Http;
using System.Threading.Tasks;
using TorsaNor.InnovativeResource;
using TorsaNor.Utilities;

namespace TorsaNor.Services
{
    using InnovativeResource = TorsaNor.InnovativeResource.InnovativeResource;
    /// <summary>
    /// This class implements the Update Notification Service
    /// </summary>
    public static class UpdateNotificationService
    {
        /// <summary>
        /// Sends the request and gets the detail of Update Notification in return
        /// </summary>
        /// <param name="postData">Post API data.</param>
        public static async Task<string> PostNotification(MultipartFormDataContent postData)
        {
            // Stays empty on any failure.
            string objresult = string.Empty;
            try
            {
                var url = new Uri(InnovativeResource.URI + InnovativeResource.UpdateNotificationUrlKey);

                var response = await CommonAPIService.PostServiceRequest(postData, url).ConfigureAwait(true);
                // The cast requires the POST result to be a string at runtime.
                objresult = (string)response;
                return objresult;
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
                return objresult;
            }
        }
    }
}
