/*
 * Sends a PUT with no body to the locate URL for the device id held in ConstantsFiels.newDeviceId.
 * The reply is not kept. Every value the method returns is string.Empty, both on success and when
 * one of the two caught exception types is logged.
 */
using System;
using System.Threading.Tasks;
using TorsaNor.InnovativeResource;
using TorsaNor.Utilities;

namespace TorsaNor.Services
{
    using InnovativeResource = TorsaNor.InnovativeResource.InnovativeResource;
    /// <summary>
    /// This class implements the Locatedevice Service
    /// </summary>
    public static class LocatedeviceService
    {
        /// <summary>
        /// Sends the request and gets the detail of Locate device in return
        /// </summary>
        public static async Task<string> PutLocateDevice()
        {
            string objresult = string.Empty;
            try
            {
                // Reads the shared static ConstantsFiels.newDeviceId at call time, so the id
                // current when this runs goes into the URL.
                var url = InnovativeResource.URI + InnovativeResource.locateDeviceUrl1 + ConstantsFiels.newDeviceId + InnovativeResource.locateDeviceUrl2;
                await CommonAPIService.PutServiceRequest(new Uri(url)).ConfigureAwait(true);
                return objresult;
            }
            catch (NullReferenceException ex)
            {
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
