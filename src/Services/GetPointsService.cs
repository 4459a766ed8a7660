/*
 * Fetches point details for one trip with a GET whose URL holds the trip id. The reply is
 * deserialized into GetPointsResponseModel only when the request reported success.
 */
using TorsaNor.Models;
using TorsaNor.Utilities;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace TorsaNor.Services
{
    public static class GetPointsService
    {
        public static async Task<GetPointsResponseModel> GetPointsDetail(int TripsId)
        {
            GetPointsResponseModel getPointsResponse = new GetPointsResponseModel();
            try
            {                
                // The int is appended as text, so TripsId 7 yields URI + PointsUrlKey1 + "7" +
                // PointsUrlKey2.
                var response = await CommonAPIService.GetServiceRequest(new Uri(InnovativeResource.InnovativeResource.URI + InnovativeResource.InnovativeResource.PointsUrlKey1 + TripsId + InnovativeResource.InnovativeResource.PointsUrlKey2)).ConfigureAwait(true);
                //Verifying response is success or failure
                if (Helper.IsStatusCode)
                {
                    // When the flag is false, the empty model created above is returned in place
                    // of parsed data.
                    getPointsResponse = JsonConvert.DeserializeObject<GetPointsResponseModel>(response);
                }
                return getPointsResponse;
            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                HandleException.GlobalError(ex);
                { return getPointsResponse; }
            }
        }
    }
}
