/*
 * Wraps the GET, POST, PUT and DELETE calls used by the service classes in this folder, and each
 * call attaches a Basic Authorization header built from stored credentials. Every method reads the
 * user id from Preferences and the password from SecureStorage, and falls back to the built-in
 * resource credentials when both are unset. It then sends one request through a new HttpClient and
 * reads the whole response body as a string. Results come back two ways: the body is returned, and
 * the static Helper.IsStatusCode (plus Helper.ErrorMessage on failure) is set. Callers therefore
 * read those fields right after awaiting, before another request overwrites them.
 */
using TorsaNor.Utilities;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace TorsaNor.Services
{
    public static class CommonAPIService
    {
        /// <summary>
        /// Method will return the GET service request 
        /// </summary>   
        public static async Task<string> GetServiceRequest(Uri url)
        {
            // This empty string is what the caller gets if a NullReferenceException or
            // InvalidOperationException is caught before the body is read.
            string resobj = string.Empty;
            try
            {
                // DefaultValue doubles as the "not saved" marker: Preferences returns it when no
                // user id key exists, and the null-coalescing on the next line maps a missing
                // password to the same value.
                string userId = Preferences.Get(InnovativeResource.InnovativeResource.NewBasicAuthUserId, InnovativeResource.InnovativeResource.DefaultValue);
                string password = await SecureStorage.GetAsync(InnovativeResource.InnovativeResource.NewBasicAuthPassword).ConfigureAwait(true) ?? InnovativeResource.InnovativeResource.DefaultValue;
                string credentials;
                // The built-in credentials are used only when both stored values are unset. If
                // just one is saved, the pair still comes from storage, so a saved user id with no
                // password yields userId + ":" + DefaultValue.
                if (userId == InnovativeResource.InnovativeResource.DefaultValue && password == InnovativeResource.InnovativeResource.DefaultValue)
                {
                    credentials = InnovativeResource.InnovativeResource.BasicAuthUserId + ":" + InnovativeResource.InnovativeResource.BasicAuthPassword;
                }
                else
                {
                    credentials = userId + ":" + password;
                }
                // Basic authentication sends "user:password" in Base64. For example, the ASCII
                // text "ab:cd" becomes "YWI6Y2Q=", and the scheme name from BasicAuthentication is
                // placed before it in the header.
                string enocodedValue = Convert.ToBase64String(Encoding.Default.GetBytes(credentials));
                using HttpClient clientobj = new HttpClient();

                clientobj.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(InnovativeResource.InnovativeResource.BasicAuthentication, enocodedValue);
                // ConfigureAwait(true) resumes on the captured synchronization context, if there
                // is one, so the Helper fields below are written on the caller's context.
                var response = await clientobj.GetAsync(url).ConfigureAwait(true);
                // The body is read before the status is checked, so an error response's text can
                // be returned and stored as the error message.
                var jsonstring = await response.Content.ReadAsStringAsync().ConfigureAwait(true);
                // A success status alone is not enough here: the body must also carry the expected
                // media type, otherwise it is treated as an error and copied into
                // Helper.ErrorMessage. A response with no Content-Type header counts as an error too.
                if (response.IsSuccessStatusCode && response.Content.Headers.ContentType?.MediaType == InnovativeResource.InnovativeResource.ApplicationContentType)
                {
                    resobj = jsonstring;
                    Helper.IsStatusCode = true;
                }
                else
                {
                    // On failure the error body is still returned. A caller that skips the
                    // Helper.IsStatusCode check would treat the error text as data.
                    resobj = jsonstring;
                    Helper.IsStatusCode = false;
                    Helper.ErrorMessage = jsonstring;
                }

            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                HandleException.GlobalError(ex);
                return resobj;
            }
            return resobj;
        }


        /// <summary>
        /// Method will return the POST service request 
        /// </summary>   
        public static async Task<object> PostServiceRequest(MultipartFormDataContent requestobj, Uri url)
        {
            // This starts as null, so the catch path returns null rather than an empty string, and
            // callers that cast the result to string receive null.
            object resobj = null;
            try
            {
                string userId = Preferences.Get(InnovativeResource.InnovativeResource.NewBasicAuthUserId, InnovativeResource.InnovativeResource.DefaultValue);
                string password = await SecureStorage.GetAsync(InnovativeResource.InnovativeResource.NewBasicAuthPassword).ConfigureAwait(true) ?? InnovativeResource.InnovativeResource.DefaultValue;
                string credentials;
                // The credential choice matches GetServiceRequest: the resource pair is used only
                // when both stored values are unset.
                if (userId == InnovativeResource.InnovativeResource.DefaultValue && password == InnovativeResource.InnovativeResource.DefaultValue)
                {
                    credentials = InnovativeResource.InnovativeResource.BasicAuthUserId + ":" + InnovativeResource.InnovativeResource.BasicAuthPassword;
                }
                else
                {
                    credentials = userId + ":" + password;
                }

                string enocodedValue = Convert.ToBase64String(Encoding.Default.GetBytes(credentials));
                using HttpClient clientobj = new HttpClient();

                clientobj.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(InnovativeResource.InnovativeResource.BasicAuthentication, enocodedValue);
                var response = await clientobj.PostAsync(url, requestobj).ConfigureAwait(true);
                var jsonstring = await response.Content.ReadAsStringAsync().ConfigureAwait(true);
                // The body is stored before the status branch, so it is returned whether or not
                // the request succeeded.
                resobj = jsonstring;
                // Unlike GetServiceRequest, success here depends only on the status code; the
                // response media type is not checked.
                if (response.IsSuccessStatusCode)
                {
                    Helper.IsStatusCode = true;
                }
                else
                {
                    Helper.ErrorMessage = jsonstring;
                    Helper.IsStatusCode = false;
                }
            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                HandleException.GlobalError(ex);
                return resobj;
            }
            return resobj;
        }

        /// <summary>
        /// Method will return the PUT service request 
        /// </summary>   
        public static async Task<string> PutServiceRequest(MultipartFormDataContent requestobj, Uri url)
        {
            // The catch path returns this empty string.
            string resobj = string.Empty;
            try
            {
                string userId = Preferences.Get(InnovativeResource.InnovativeResource.NewBasicAuthUserId, InnovativeResource.InnovativeResource.DefaultValue);
                string password = await SecureStorage.GetAsync(InnovativeResource.InnovativeResource.NewBasicAuthPassword).ConfigureAwait(true) ?? InnovativeResource.InnovativeResource.DefaultValue;
                string credentials;
                // The built-in credentials are used only when neither a user id nor a password has
                // been stored.
                if (userId == InnovativeResource.InnovativeResource.DefaultValue && password == InnovativeResource.InnovativeResource.DefaultValue)
                {
                    credentials = InnovativeResource.InnovativeResource.BasicAuthUserId + ":" + InnovativeResource.InnovativeResource.BasicAuthPassword;
                }
                else
                {
                    credentials = userId + ":" + password;
                }

                string enocodedValue = Convert.ToBase64String(Encoding.Default.GetBytes(credentials));
                using HttpClient clientobj = new HttpClient();
                clientobj.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(InnovativeResource.InnovativeResource.BasicAuthentication, enocodedValue);
                // The caller's multipart content is sent as the PUT body.
                var response = await clientobj.PutAsync(url, requestobj).ConfigureAwait(true);
                var jsonstring = await response.Content.ReadAsStringAsync().ConfigureAwait(true);
                // Success depends on the status code alone. In both branches the body is returned,
                // and on failure it is also copied into Helper.ErrorMessage.
                if (response.IsSuccessStatusCode)
                {
                    resobj = jsonstring;
                    Helper.IsStatusCode = true;
                }
                else
                {
                    Helper.IsStatusCode = false;
                    Helper.ErrorMessage = jsonstring;
                    resobj = jsonstring;
                }
                clientobj.Dispose();
                return resobj;
            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                HandleException.GlobalError(ex);
                return resobj;
            }
        }


        /// <summary>
        /// Overloaded method will return the PUT service request 
        /// </summary>   
        public static async Task<string> PutServiceRequest(Uri url)
        {
            // This body-less overload returns an empty string from its catch path.
            string resobj = string.Empty;
            try
            {
                string userId = Preferences.Get(InnovativeResource.InnovativeResource.NewBasicAuthUserId, InnovativeResource.InnovativeResource.DefaultValue);
                string password = await SecureStorage.GetAsync(InnovativeResource.InnovativeResource.NewBasicAuthPassword).ConfigureAwait(true) ?? InnovativeResource.InnovativeResource.DefaultValue;
                string credentials;
                if (userId == InnovativeResource.InnovativeResource.DefaultValue && password == InnovativeResource.InnovativeResource.DefaultValue)
                {
                    credentials = InnovativeResource.InnovativeResource.BasicAuthUserId + ":" + InnovativeResource.InnovativeResource.BasicAuthPassword;
                }
                else
                {
                    credentials = userId + ":" + password;
                }

                string enocodedValue = Convert.ToBase64String(Encoding.Default.GetBytes(credentials));
                using HttpClient clientobj = new HttpClient();
                clientobj.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(InnovativeResource.InnovativeResource.BasicAuthentication, enocodedValue);
                // Passing null content sends the PUT with no request body, so everything the
                // server needs must be in the URL.
                var response = await clientobj.PutAsync(url, null).ConfigureAwait(true);
                var jsonstring = await response.Content.ReadAsStringAsync().ConfigureAwait(true);
                // As in the multipart overload, the body is returned in both branches and only the
                // status code decides Helper.IsStatusCode.
                if (response.IsSuccessStatusCode)
                {
                    resobj = jsonstring;
                    Helper.IsStatusCode = true;
                }
                else
                {
                    Helper.IsStatusCode = false;
                    Helper.ErrorMessage = jsonstring;
                    resobj = jsonstring;
                }
                clientobj.Dispose();
                return resobj;
            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                HandleException.GlobalError(ex);
                return resobj;
            }
        }

        /// <summary>
        /// Method will return the DELETE service request 
        /// </summary>   
        public static async Task<string> DeleteServiceRequest(Uri url)
        {
            // The catch path returns this empty string.
            string resobj = string.Empty;
            try
            {
                string userId = Preferences.Get(InnovativeResource.InnovativeResource.NewBasicAuthUserId, InnovativeResource.InnovativeResource.DefaultValue);
                string password = await SecureStorage.GetAsync(InnovativeResource.InnovativeResource.NewBasicAuthPassword).ConfigureAwait(true) ?? InnovativeResource.InnovativeResource.DefaultValue;
                string credentials;

                if (userId == InnovativeResource.InnovativeResource.DefaultValue && password == InnovativeResource.InnovativeResource.DefaultValue)
                {
                    credentials = InnovativeResource.InnovativeResource.BasicAuthUserId + ":" + InnovativeResource.InnovativeResource.BasicAuthPassword;
                }
                else
                {
                    credentials = userId + ":" + password;
                }

                string enocodedValue = Convert.ToBase64String(Encoding.Default.GetBytes(credentials));
                using HttpClient clientobj = new HttpClient();
                clientobj.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(InnovativeResource.InnovativeResource.BasicAuthentication, enocodedValue);
                // DELETE carries no body; the target is identified by the URL alone.
                var response = await clientobj.DeleteAsync(url).ConfigureAwait(true);
                var jsonstring = await response.Content.ReadAsStringAsync().ConfigureAwait(true);
                // A failed status still returns the body, and the body is also stored in
                // Helper.ErrorMessage for the caller to show.
                if (response.IsSuccessStatusCode)
                {
                    resobj = jsonstring;
                    Helper.IsStatusCode = true;
                }
                else
                {
                    Helper.IsStatusCode = false;
                    Helper.ErrorMessage = jsonstring;
                    resobj = jsonstring;
                }

                clientobj.Dispose();
                return resobj;
            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                HandleException.GlobalError(ex);
                return resobj;
            }
        }



        /// <summary>
        /// Sends a model as JSON instead of multipart form data. Otherwise it follows the same
        /// credential, status and return rules as the multipart overload: it returns an object
        /// holding the body string, or null from the catch path.
        /// </summary>
        public static async Task<object> PostServiceRequest(Models.NotificationRequestModel requestobj, Uri url) 
        {
            object resobj = null;
            try
            {
                string userId = Preferences.Get(InnovativeResource.InnovativeResource.NewBasicAuthUserId, InnovativeResource.InnovativeResource.DefaultValue);
                string password = await SecureStorage.GetAsync(InnovativeResource.InnovativeResource.NewBasicAuthPassword).ConfigureAwait(true) ?? InnovativeResource.InnovativeResource.DefaultValue;
                string credentials;
                if (userId == InnovativeResource.InnovativeResource.DefaultValue && password == InnovativeResource.InnovativeResource.DefaultValue)
                {
                    credentials = InnovativeResource.InnovativeResource.BasicAuthUserId + ":" + InnovativeResource.InnovativeResource.BasicAuthPassword;
                }
                else
                {
                    credentials = userId + ":" + password;
                }

                string enocodedValue = Convert.ToBase64String(Encoding.Default.GetBytes(credentials));
                using HttpClient clientobj = new HttpClient();

                clientobj.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(InnovativeResource.InnovativeResource.BasicAuthentication, enocodedValue);
                // Newtonsoft serializes the model to JSON text. StringContent built without a
                // media type argument labels it with the library default, text/plain;
                // charset=utf-8.
                var reqcontent = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(requestobj));
                var response = await clientobj.PostAsync(url, reqcontent).ConfigureAwait(true);
                var jsonstring = await response.Content.ReadAsStringAsync().ConfigureAwait(true);
                // This is assigned before the status branch, so the body is returned on success
                // and failure alike.
                resobj = jsonstring;
                if (response.IsSuccessStatusCode)
                {
                    Helper.IsStatusCode = true;
                }
                else
                {
                    Helper.ErrorMessage = jsonstring;
                    Helper.IsStatusCode = false;
                }

                clientobj.Dispose();
                return resobj;
            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                HandleException.GlobalError(ex);
                return resobj;
            }
        }
    }
}
