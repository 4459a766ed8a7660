/*
 * Posts the caller's multipart form to URI + resetPasswordUrl and returns the server's reply text
 * unchanged.
 */
using TorsaNor.Models;
using TorsaNor.Utilities;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorsaNor.Services
{
    public static class ForgotPasswordService
    {
        /// <summary>
        /// Method to post reset password service request
        /// </summary>
        public static async Task<string> PostForgotPasswrd(MultipartFormDataContent postData)
        {
            string objresult = string.Empty;
            try
            {
                Uri url = new Uri(InnovativeResource.InnovativeResource.URI + InnovativeResource.InnovativeResource.resetPasswordUrl);
                var response = await CommonAPIService.PostServiceRequest(postData, url).ConfigureAwait(true);
                // The cast gives null when PostServiceRequest caught an exception. Otherwise it
                // gives the body of either a success or an error, and Helper.IsStatusCode
                // distinguishes the two.
                objresult = (string)response;
                return objresult;
            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                HandleException.GlobalError(ex);
                return objresult;
            }
        }
    }
}
