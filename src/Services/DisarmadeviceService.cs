/*
 * Sends a body-less PUT built from the current vehicle's device id and returns the raw response
 * text; callers check Helper.IsStatusCode for the outcome.
 */
using TorsaNor.InnovativeResource;
using TorsaNor.Utilities;
using System;
using System.Threading.Tasks;

namespace TorsaNor.Services
{
    public static class DisarmadeviceService
    {
        public static async Task<string> PutDisarmDevice()
        {
            string objresult = string.Empty;

            try
            {
                // The device id sits between DisArmDeviceUrlKey1 and DisArmDeviceUrlKey2. If
                // Currentvehicle is null, the NullReferenceException is caught below and an empty
                // string is returned.
                var response = await CommonAPIService.PutServiceRequest(new Uri(InnovativeResource.InnovativeResource.URI + InnovativeResource.InnovativeResource.DisArmDeviceUrlKey1 + ConstantsFiels.Currentvehicle.DeviceId + InnovativeResource.InnovativeResource.DisArmDeviceUrlKey2))
                    .ConfigureAwait(true);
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
