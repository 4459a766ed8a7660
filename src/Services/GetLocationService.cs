/*
 * Reads the device location with a GET whose URL embeds ConstantsFiels.newDeviceId between
 * locationUrl1 and locationUrl2. The body is deserialized into DeviceLocationResponseModel only
 * when the GET reported success.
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
    public static class GetLocationService
    {
        public static async Task<DeviceLocationResponseModel> GetLocation()
        {

            DeviceLocationResponseModel deviceLocation = new DeviceLocationResponseModel();
            try
            {
                Uri url = new Uri(InnovativeResource.InnovativeResource.URI + InnovativeResource.InnovativeResource.locationUrl1 + ConstantsFiels.newDeviceId.ToString() + InnovativeResource.InnovativeResource.locationUrl2);
                var response = await CommonAPIService.GetServiceRequest(url).ConfigureAwait(true);
                {
                    // The surrounding braces only form a block. When the flag is false, the empty
                    // model created above is returned, so the caller gets an object rather than
                    // null.
                    if (Helper.IsStatusCode)
                    {
                        deviceLocation = JsonConvert.DeserializeObject<DeviceLocationResponseModel>(response);
                    }
                    return deviceLocation;
                }
            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                HandleException.GlobalError(ex);
                return deviceLocation;
            }
        }
    }
}
