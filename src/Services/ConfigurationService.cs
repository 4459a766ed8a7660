/*
 * Fetches configuration data, named by the method as the country list, with a GET on URI +
 * "/configuration". The reply is deserialized into ConfigurationResponseModel only when
 * CommonAPIService reported success.
 */
using TorsaNor.Models;
using TorsaNor.Utilities;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace TorsaNor.Services
{
    public static class ConfigurationService
    {
        /// <summary>
        /// Method to get the countries list
        /// </summary>
        public static async Task<ConfigurationResponseModel> GetCountriesAsync()
        {
            ConfigurationResponseModel configurationResponse = new ConfigurationResponseModel();
            try
            {
                var response = await CommonAPIService.GetServiceRequest(new Uri(InnovativeResource.InnovativeResource.URI + "/configuration")).ConfigureAwait(true);

                //Verifying response is success or failure
                if (Helper.IsStatusCode)
                {
                    // Helper.IsStatusCode was set by the GET just awaited. On failure the caller
                    // gets the empty model built above, not null.
                    configurationResponse = JsonConvert.DeserializeObject<ConfigurationResponseModel>(response);
                }
                return configurationResponse;
            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                HandleException.GlobalError(ex);
                return configurationResponse;
            }
        }
    }
}
