/*
 * Deletes one contact by sending a DELETE to URI + DeleteContactUrlKey + the contact id, and hands
 * back the raw response body.
 */
using TorsaNor.InnovativeResource;
using TorsaNor.Utilities;
using System;
using System.Threading.Tasks;

namespace TorsaNor.Services
{
    public class DeleteContactService
    {
        public static async Task<string> DeleteContactDelete(int ContactId)
        {
            string objresult = string.Empty;
            
            try
            {

                // The id is appended as text, so ContactId 42 gives URI + DeleteContactUrlKey +
                // "42". Success is signalled through Helper.IsStatusCode, not the returned string.
                var response = await CommonAPIService.DeleteServiceRequest(new Uri(InnovativeResource.InnovativeResource.URI + InnovativeResource.InnovativeResource.DeleteContactUrlKey + ContactId)).ConfigureAwait(true);
                objresult = response;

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
