/*
 * Posts the caller's multipart form to URI + feedbackURL and returns the response body as a
 * string.
 */
using TorsaNor.Models;
using TorsaNor.Utilities;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorsaNor.Services
{
    public static class FeedbackService
    {
        /// <summary>
        /// Method to post feedback
        /// </summary>
        public static async Task<string> PostFeedback(MultipartFormDataContent postData)
        {
            string objresult = string.Empty;
            try
            {
                Uri url = new Uri(InnovativeResource.InnovativeResource.URI + InnovativeResource.InnovativeResource.feedbackURL);
                var response = await CommonAPIService.PostServiceRequest(postData, url).ConfigureAwait(true);
                // PostServiceRequest returns an object holding a string, or null from its own
                // catch path, so this cast yields null there. An error body is returned just like
                // a success body, and Helper.IsStatusCode tells them apart.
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
