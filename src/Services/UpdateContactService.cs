using System;
using System.Threading.Tasks;
using System.Net.Http;
using TorsaNor.InnovativeResource;
using TorsaNor.Utilities;

namespace TorsaNor.Services
{
    using InnovativeResource = TorsaNor.InnovativeResource.InnovativeResource;
    /// <summary>
    /// This class implements the UpdateContact Service
    /// </summary>
    public static class UpdateContactService
    {
        /// <summary>
        /// Sends the request and gets the detail of Update Contact in return
        /// </summary>
        /// <param name="postData">Post API data.</param>
        public static async Task<string> PutContactUpdate(MultipartFormDataContent postData, int ContactId)
        {
            // Stays empty when one of the caught exception types is thrown.
            string objresult = string.Empty;
            try
            {
                // The contact id is the final path segment of the URL.
                var putUrl = new Uri(InnovativeResource.URI + InnovativeResource.UpdateContactUrlKey + ContactId);
                var updateContact = await CommonAPIService.PutServiceRequest(postData, putUrl).ConfigureAwait(true);
                // The raw response is returned without checking the status flag.
                objresult = updateContact;
                return objresult;
            }
            catch (NullReferenceException ex)
            {
                // Only null-reference and invalid-operation errors are caught here.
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
