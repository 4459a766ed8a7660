/*
 * Sends multipart form data in a PUT to the update password URL. That URL places the value stored
 * under InnovativeResource.APIParameter between updatePasswordUrl1 and updatePasswordUrl2. The
 * reply text from CommonAPIService is returned as is. NullReferenceException and
 * InvalidOperationException are logged through HandleException and give an empty string.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using TorsaNor.InnovativeResource;
using TorsaNor.Utilities;
using Xamarin.Essentials;

namespace TorsaNor.Services
{
    using InnovativeResource = TorsaNor.InnovativeResource.InnovativeResource;
    /// <summary>
    /// This class implements the Update Password Service
    /// </summary>
    public static class UpdatePasswordService
    {
        /// <summary>
        /// Sends the request and gets Account Password update in return
        /// </summary>
        /// <param name="postData">Post API data.</param>
        public static async Task<string> PutUpdatePassword(MultipartFormDataContent postData)
        {
            string objresult = string.Empty;
            try
            {
                // Uses InnovativeResource.ZeroValue when no value is stored, so the request still
                // goes out.
                var apiParameterValue = Preferences.Get(InnovativeResource.APIParameter, InnovativeResource.ZeroValue);
                var changepasswordUrl = new Uri(InnovativeResource.URI + InnovativeResource.updatePasswordUrl1 + apiParameterValue + InnovativeResource.updatePasswordUrl2);
                var getUpdatePassword = await CommonAPIService.PutServiceRequest(postData, changepasswordUrl).ConfigureAwait(true);
                objresult = getUpdatePassword;
                return objresult;

            }
            catch (NullReferenceException ex)
            {
                // A caller cannot tell this logged failure from an empty reply, since both give
                // string.Empty.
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
