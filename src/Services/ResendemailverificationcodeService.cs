/*
 * Sends a bodyless PUT to the email verification URL. That URL wraps the value stored under
 * InnovativeResource.APIParameter between emailVerificationUrl1 and emailVerificationUrl2. The
 * reply is discarded, so every returned value is an empty string. Only NullReferenceException and
 * InvalidOperationException are logged through HandleException and absorbed.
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
    /// This class implements the Resend Email Verification Code
    /// </summary>
    public static class ResendemailverificationcodeService
    {
        /// <summary>
        /// Sends the request and gets detail in return
        /// </summary>
        public static async Task<string> PutSendEmailVerification()
        {
            string objresult = string.Empty;
            try
            {
                // Uses InnovativeResource.ZeroValue when nothing is stored under the key, and the
                // request is still sent with that value.
                var apiParameterValue = Preferences.Get(InnovativeResource.APIParameter, InnovativeResource.ZeroValue);
                var emailVerificationUrl = new Uri(InnovativeResource.URI + InnovativeResource.emailVerificationUrl1 + apiParameterValue + InnovativeResource.emailVerificationUrl2);
                await CommonAPIService.PutServiceRequest(emailVerificationUrl).ConfigureAwait(true);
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
