/*
 * Sends a body-less PUT that arms the current vehicle's device, and returns the reply text, or an
 * empty string if a caught exception ends the call.
 */
using TorsaNor.Utilities;
using System;
using System.Threading.Tasks;

namespace TorsaNor.Services
{
    public static class ArmadeviceService
    {
        public static async Task<string> PutArmDevice()
        {
            string objresult = string.Empty;

            try
            {
                // The device id of ConstantsFiels.Currentvehicle sits between the two address
                // parts, so a null current vehicle throws a NullReferenceException, which is
                // caught below.
                var response = await CommonAPIService.PutServiceRequest(new Uri(InnovativeResource.InnovativeResource.URI + InnovativeResource.InnovativeResource.ArmDeviceUrlKey1 + ConstantsFiels.Currentvehicle.DeviceId + InnovativeResource.InnovativeResource.ArmDeviceUrlKey2))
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
