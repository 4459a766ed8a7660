/*
 * Sends a bodyless PUT to the phone verification URL, built as URI, phoneVerificationUrl1, the
 * stored APIParameter value and phoneVerificationUrl2, in that order. The reply is dropped, so the
 * method hands back string.Empty whether it succeeds or catches one of its two exception types.
 * Any other exception type reaches the caller.
 */
using System;
using System.Threading.Tasks;
using TorsaNor.InnovativeResource;
using TorsaNor.Utilities;
using Xamarin.Essentials;

namespace TorsaNor.Services
{
    using InnovativeResource = TorsaNor.InnovativeResource.InnovativeResource;
    /// <summary>
    ///  This class implements the Resend Phone verification code Service
    /// </summary>
    public static class ResendphoneverificationcodeService
    {
        /// <summary>
        /// Sends the request and gets detail in return
        /// </summary>
        public static async Task<string> PutSendPhoneVerification()
        {
            string objresult = string.Empty;
            try
            {
                // A missing preference yields InnovativeResource.ZeroValue, so the URL is built
                // and the request goes out anyway.
                var apiParameterValue = Preferences.Get(InnovativeResource.APIParameter, InnovativeResource.ZeroValue);
                var phoneverificationUrl = new Uri(InnovativeResource.URI + InnovativeResource.phoneVerificationUrl1 + apiParameterValue + InnovativeResource.phoneVerificationUrl2);
                await CommonAPIService.PutServiceRequest(phoneverificationUrl).ConfigureAwait(true);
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
