/*
 * Sends a bodyless PUT to the SOS URL for the vehicle id held in ConstantsFiels.newVehicleId and
 * returns the reply text from CommonAPIService. If one of the two caught exception types occurs,
 * it is logged and an empty string comes back.
 */
using System;
using System.Threading.Tasks;
using TorsaNor.InnovativeResource;
using TorsaNor.Utilities;

namespace TorsaNor.Services
{
    using InnovativeResource = TorsaNor.InnovativeResource.InnovativeResource;
    /// <summary>
    ///  This class implements the  SosService
    /// </summary>
    public static class SosService
    {
        /// <summary>
        /// Sends the request and gets the SOS service detail in return
        /// </summary>
        /// <returns>The sos.</returns>
        public static async Task<string> PutSOS()
        {
            string objresult = string.Empty;
            try
            {
                // Joins URI, sosUrl1, the shared vehicle id and sosUrl2 in that order, so id 7
                // sits between the two fixed parts.
                var Url = InnovativeResource.URI + InnovativeResource.sosUrl1 + ConstantsFiels.newVehicleId + InnovativeResource.sosUrl2;
                var getPutSosResponse = await CommonAPIService.PutServiceRequest(new Uri(Url)).ConfigureAwait(true);
                objresult = getPutSosResponse;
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
