/*
 * Fetches the configuration for the value stored under InnovativeResource.APIParameter and turns
 * the JSON reply into a GetConfigurationResponseModel. The URL joins InnovativeResource pieces
 * around that stored value, and the request goes through CommonAPIService. The shared
 * Helper.IsStatusCode flag decides whether the reply is parsed. Every handled path returns a model
 * and never null, so callers test its properties.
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
    using InnovativeResource = TorsaNor.InnovativeResource.InnovativeResource;
    /// <summary>
    ///    This class handles the  GetUserConfigurationService
    /// </summary>

    public static class GetUserConfigurationService
    {
        /// <summary>
        ///  Used for getting user configurationService from web api.
        /// </summary>
        public static async Task<GetConfigurationResponseModel> GetUserConfiguration()
        {
            // Created before the try so that each return path, including both catch blocks, hands
            // back a non-null object.
            var getConfigurationResponse = new GetConfigurationResponseModel();

            try
            {
                // Falls back to InnovativeResource.ZeroValue when nothing is stored under the key,
                // so a URL is still built.
                var apiParameterValue = Preferences.Get(InnovativeResource.APIParameter, InnovativeResource.ZeroValue);
                var getUserConfigurationUrl = new Uri(InnovativeResource.URI + InnovativeResource.getUserConfigurationUrl1 + apiParameterValue + InnovativeResource.getUserConfigurationUrl2);
                var getUserConfiguration = await CommonAPIService.GetServiceRequest(getUserConfigurationUrl).ConfigureAwait(true);
                // Parses the reply only when the shared flag is true after the await. Otherwise
                // the empty model goes back.
                if (Helper.IsStatusCode)
                {
                    getConfigurationResponse = JsonConvert.DeserializeObject<GetConfigurationResponseModel>(getUserConfiguration);
                }
                else
                {
                    return getConfigurationResponse;
                }
                return getConfigurationResponse;

            }
            catch (NullReferenceException ex)
            {
                // Only NullReferenceException and InvalidOperationException are logged and
                // absorbed. Others, such as a Json.NET parsing error, reach the caller.
                HandleException.GlobalError(ex);
                return getConfigurationResponse;
            }
            catch (InvalidOperationException ex)
            {
                HandleException.GlobalError(ex);
                return getConfigurationResponse;
            }
        }

    }
}
