/*
 * Posts a multipart form to a gallery URL built around the stored user access id. The reply is
 * deserialized into GalleryResponseModel when the POST reports success; otherwise an empty model
 * is returned.
 */
using TorsaNor.InnovativeResource;
using TorsaNor.Models;
using TorsaNor.Utilities;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace TorsaNor.Services
{
    public static class GalleryService
    {
        public static async Task<GalleryResponseModel> PostGallery(MultipartFormDataContent postData)
        {
            GalleryResponseModel galleryModel = new GalleryResponseModel();
            try
            {
                // APIParameter holds the user access id. When it was never saved, ZeroValue is
                // used in its place, so the URL can still be built.
                string userAccessId = Preferences.Get(InnovativeResource.InnovativeResource.APIParameter, InnovativeResource.InnovativeResource.ZeroValue);
                Uri url = new Uri(InnovativeResource.InnovativeResource.URI + InnovativeResource.InnovativeResource.galleryUrl1 + userAccessId + InnovativeResource.InnovativeResource.galleryUrl2);
                var response = await CommonAPIService.PostServiceRequest(postData, url).ConfigureAwait(true);
                if (Helper.IsStatusCode)
                {
                    // The object result from PostServiceRequest is cast to string before
                    // Newtonsoft parses it.
                    galleryModel = JsonConvert.DeserializeObject<GalleryResponseModel>((string)response);
                }
                return galleryModel;
            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                HandleException.GlobalError(ex);
                return galleryModel;
            }
        }
    }
}
