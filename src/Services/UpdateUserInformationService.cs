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
    /// This class implements the User Information update Service
    /// </summary>
    public static class UpdateUserInformationService
    {
        /// <summary>
        /// Sends the request and gets the detail of Update User Information in return
        /// </summary>
        /// <param name="postData">Post API data.</param>
        public static async Task<string> PutUpdateUserInfo(MultipartFormDataContent postData)
        {
            // Stays empty when one of the caught exception types is thrown.
            string objresult = string.Empty;
            try
            {
                // Falls back to the ZeroValue resource when no API parameter is stored, so the
                // request is still sent.
                var apiParameterValue = Preferences.Get(InnovativeResource.APIParameter, InnovativeResource.ZeroValue);
                // Unlike the other user URLs here, the stored parameter is the final segment, with
                // no suffix after it.
                var putUrl = new Uri(InnovativeResource.URI + InnovativeResource.getUpdateUserInfoUrl + apiParameterValue);
                var putUpdateUserInfo = await CommonAPIService.PutServiceRequest(postData, putUrl).ConfigureAwait(true);
                // The raw response is returned without a status check.
                objresult = putUpdateUserInfo;
                return objresult;
            }
            catch (NullReferenceException ex)
            {
                // Other exception types are not caught and reach the caller.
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
