/*
 * Sends multipart form data in a PUT to the account update URL for ConstantsFiels.newAccountId and
 * returns the reply text. Failures of the two caught types are logged and yield an empty string.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using TorsaNor.InnovativeResource;
using TorsaNor.Utilities;

namespace TorsaNor.Services
{
    using InnovativeResource = TorsaNor.InnovativeResource.InnovativeResource;
    /// <summary>
    /// This class implements the update account Service
    /// </summary>
    public static class UpdateAccountService
    {
        /// <summary>
        /// Sends the request and gets Account Update in return
        /// </summary>
        /// <param name="postData">Post API data.</param>
        public static async Task<string> PutAccountUpdate(MultipartFormDataContent postData)
        {
            string objresult = string.Empty;
            try
            {
                // Appends the shared account id directly after getUpdateAccountUrl1 with nothing
                // following, so id 15 makes the URL end in 15.
                var putUrl = new Uri(InnovativeResource.URI + InnovativeResource.getUpdateAccountUrl1 + ConstantsFiels.newAccountId);
                var putAccountUpdate = await CommonAPIService.PutServiceRequest(postData, putUrl).ConfigureAwait(true);
                objresult = putAccountUpdate;
                return objresult;
            }
            catch (NullReferenceException ex)
            {
                // Other exception types, such as a UriFormatException from a malformed URL, are
                // not caught here and reach the caller.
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
