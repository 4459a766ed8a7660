/*
 * Fetches notifications with a GET on URI + GetNotificationUrlKey and turns a successful reply
 * into GetNotificationResponseModel. A failed reply leaves the empty model.
 */
using TorsaNor.Models;
using TorsaNor.Utilities;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace TorsaNor.Services
{
    public static class GetNotificationService
    {
        public static async Task<GetNotificationResponseModel> GetNotification()
        {
            GetNotificationResponseModel notificationResponseModel = new GetNotificationResponseModel();
            try
            {
                var response = await CommonAPIService.GetServiceRequest(new Uri(InnovativeResource.InnovativeResource.URI + InnovativeResource.InnovativeResource.GetNotificationUrlKey)).ConfigureAwait(true);
                if (Helper.IsStatusCode)
                {
                    // Deserialization runs only when Helper.IsStatusCode is true, so the error
                    // text stored in Helper.ErrorMessage is never parsed as notifications.
                    notificationResponseModel = JsonConvert.DeserializeObject<GetNotificationResponseModel>(response);
                }
                return notificationResponseModel;
            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                HandleException.GlobalError(ex);
                return notificationResponseModel;
            }
        }
    }
}
