/*
 * Fetches setup data for the stored user with a GET on completesetupUrl1 + user access id +
 * completesetupUrl2. A successful reply is deserialized into CompletesetupResponseModel; on
 * failure an empty model is returned.
 */
using TorsaNor.InnovativeResource;
using TorsaNor.Models;
using TorsaNor.Utilities;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace TorsaNor.Services
{
    public static class GetPendingVehicleService
    {
        public static async Task<CompletesetupResponseModel> GetPendingVehicle()
        {
            var completesetup = new CompletesetupResponseModel();
            try
            {
                // When no access id has been saved, ZeroValue takes its place in the URL instead
                // of failing here.
                string userAccessId = Preferences.Get(InnovativeResource.InnovativeResource.APIParameter, InnovativeResource.InnovativeResource.ZeroValue);
                Uri url = new Uri(InnovativeResource.InnovativeResource.URI + InnovativeResource.InnovativeResource.completesetupUrl1 + userAccessId + InnovativeResource.InnovativeResource.completesetupUrl2);
                var response = await CommonAPIService.GetServiceRequest(url).ConfigureAwait(true);
                if (Helper.IsStatusCode)
                {
                    // This runs only on success; otherwise the empty model created above is what
                    // the caller sees.
                    completesetup = JsonConvert.DeserializeObject<CompletesetupResponseModel>(response);
                }
                return completesetup;
            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                HandleException.GlobalError(ex);
                { return completesetup; }
            }
        }
    }
}
