/*
 * Sends a bodyless PUT to the strobe light URL for the device of ConstantsFiels.Currentvehicle.
 * The reply is discarded, so every returned value is an empty string.
 */
using System;
using System.Threading.Tasks;
using TorsaNor.InnovativeResource;
using TorsaNor.Utilities;

namespace TorsaNor.Services
{
    using InnovativeResource = TorsaNor.InnovativeResource.InnovativeResource;
    /// <summary>
    ///  This class implementsthe  StrobelightService
    /// </summary>
    public static class StrobelightService
    {
        /// <summary>
        /// Sends the request and gets the StrobelightService detail in return
        /// </summary>

        public static async Task<string> PutStrobelight()
        {
            string objresult = string.Empty;
            try
            {
                // Dereferences the shared Currentvehicle. If that is null, the
                // NullReferenceException is caught below and logged, and no request is sent.
                var Url = InnovativeResource.URI + InnovativeResource.strobeLightUrl1 + ConstantsFiels.Currentvehicle.DeviceId + InnovativeResource.strobeLightUrl2;
                // ConfigureAwait(true) resumes on the captured context, such as the UI thread,
                // after the request.
                await CommonAPIService.PutServiceRequest(new Uri(Url)).ConfigureAwait(true);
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
