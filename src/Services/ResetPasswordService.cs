using System;
using System.Net.Http;
using System.Threading.Tasks;
using TorsaNor.InnovativeResource;
using TorsaNor.Utilities;

namespace TorsaNor.Services
{
    using InnovativeResource = TorsaNor.InnovativeResource.InnovativeResource;
    /// <summary>
    /// This class implements the Reset Password Service
    /// </summary>
    public static class ResetPasswordService
    {
        /// <summary>
        /// Sends the request and gets reset password detail in return
        /// </summary>
        /// <param name="postData">Post API data.</param>
        public static async Task<string> PostResetPassword(MultipartFormDataContent postData)
        {
            // Stays empty if one of the caught exception types is thrown.
            string objresult = string.Empty;
            try
            {
                // This is a POST with no id in the URL, so the multipart body alone identifies the
                // account.
                var Url = InnovativeResource.URI + InnovativeResource.resetPasswordUrl;
                var response = await CommonAPIService.PostServiceRequest(postData, new Uri(Url)).ConfigureAwait(true);
                // The cast requires PostServiceRequest to return a string at runtime; any other
                // type throws InvalidCastException, which is not caught here.
                objresult = (string)response;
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
