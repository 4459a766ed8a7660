/*
 * Asks the current vehicle's device to capture a photo with a body-less PUT, and returns the
 * service reply as text.
 */
using TorsaNor.Utilities;
using System;
using System.Threading.Tasks;

namespace TorsaNor.Services
{
    public static class CapturephotoService
    {
        public static async Task<string> PutCapturephoto()
        {
            string objresult = string.Empty;

            try
            {
                // The address wraps the current vehicle's DeviceId between two resource parts;
                // with no current vehicle, the null access is caught and an empty string is
                // returned.
                var response = await CommonAPIService.PutServiceRequest(new Uri(InnovativeResource.InnovativeResource.URI + InnovativeResource.InnovativeResource.CapturePhotoUrlKey1 + ConstantsFiels.Currentvehicle.DeviceId + InnovativeResource.InnovativeResource.CapturePhotoUrlKey2))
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
