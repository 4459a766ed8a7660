/*
 * Posts multipart registration data to the register URL. When the shared Helper.IsStatusCode flag
 * is true, it deserializes the reply into a RegisterUserResponse. The catch blocks return without
 * calling HandleException, so these two failure types are not logged here.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using TorsaNor.InnovativeResource;
using TorsaNor.Models;
using TorsaNor.Utilities;
using Newtonsoft.Json;

namespace TorsaNor.Services
{
    using InnovativeResource = TorsaNor.InnovativeResource.InnovativeResource;
    /// <summary>
    /// This class handles the User Registration  Service
    /// </summary>
    public static class UserRegistrationService
    {
        /// <summary>
        /// Used for Registering the Users.
        /// </summary>
        /// <param name="postData">Post API data.</param>
        public static async Task<RegisterUserResponse> PostUserRegistrationAsync(MultipartFormDataContent postData)
        {
            // Created up front so that a false flag or a caught exception still returns an object,
            // whose User stays null.
            var registerUserResponse = new RegisterUserResponse();

            try
            {
                var userRegistrationUrl = new Uri(InnovativeResource.URI + InnovativeResource.registerURL);
                var userRegistrationResponse = await CommonAPIService.PostServiceRequest(postData, userRegistrationUrl).ConfigureAwait(true);
                if (Helper.IsStatusCode)
                {
                    // Parsed only on a true flag; otherwise the empty response falls through to
                    // the final return.
                    registerUserResponse = JsonConvert.DeserializeObject<RegisterUserResponse>((string)userRegistrationResponse);
                }
            }
            catch (NullReferenceException)
            {
                return registerUserResponse;
            }
            catch (InvalidOperationException)
            {
                return registerUserResponse;
            }

            return registerUserResponse;


        }

    }
}
