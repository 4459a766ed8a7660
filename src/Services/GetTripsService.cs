/*
 * Posts the caller's multipart form to a trips URL built around the stored user access id. A
 * successful reply is deserialized into TripsResponseModel; otherwise an empty model is returned.
 */
using TorsaNor.Models;
using TorsaNor.Utilities;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace TorsaNor.Services
{
    public static class GetTripsService
    {
        public static async Task<TripsResponseModel> PostTrips(MultipartFormDataContent postData)
        {
            TripsResponseModel getTripsModel = new TripsResponseModel();
            try
            {
                // The access id comes from Preferences, and ZeroValue is used when none was saved.
                string userAccessId = Preferences.Get(InnovativeResource.InnovativeResource.APIParameter, InnovativeResource.InnovativeResource.ZeroValue);

                Uri url = new Uri(InnovativeResource.InnovativeResource.URI +
                     InnovativeResource.InnovativeResource.tripsUrl1 +
                    userAccessId +
                    InnovativeResource.InnovativeResource.tripsUrl2);
                var response = await CommonAPIService.PostServiceRequest(postData, url).ConfigureAwait(true);

                if (Helper.IsStatusCode)
                {
                    // PostServiceRequest returns the body as an object, so it is cast to string
                    // for Newtonsoft. This runs only after Helper.IsStatusCode confirms success.
                    getTripsModel = JsonConvert.DeserializeObject<TripsResponseModel>((string)response);
                }
                return getTripsModel;
            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                HandleException.GlobalError(ex);
                { return getTripsModel; }
            }
        }
    }
}
