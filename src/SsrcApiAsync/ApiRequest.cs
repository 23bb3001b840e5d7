/*
 * Base for the task-based requests. The constructor fixes the URL from the base address, the API
 * type and the call name. Execute awaits GetResponse for the body stream and passes it to
 * BuildResult, which subclasses override to parse. HTTP failures surface as ApiErrorException, and
 * Cancel stops a pending call through its token source.
 */
using System.IO;
using System.Web;
using System.Collections.Generic;
using System.Threading.Tasks;

using System.Net.Http;
using System.Threading;

namespace Vitesse.SsrcApiAsync
{
    internal abstract class ApiRequest
    {
        // The service's base URL comes from the settings, so runs here can point it at this machine.
        private static string baseUrl { get { return Properties.Settings.Default.SsrcApiBaseUrl; } }
        public enum ApiType
        {
            json,
            xml
        }
        public const ApiType ApiDefault = ApiType.json;

        public ApiType Api { get; private set; }
        public string URL { get; private set; }
        protected Dictionary<string, string> Parameters { get; set; }

        public ApiRequest(string apiCall, 
            Dictionary<string, string> parameters = null, ApiType api = ApiDefault)
        {
            Api = api;
            // e.g. the json type with "status.php" gives the base URL followed by
            // "json/status.php".
            URL = baseUrl + api.ToString() + "/" + apiCall; 
            Parameters = parameters;
        }

        private CancellationTokenSource CancelSource { get; set; }

        protected virtual async Task<Stream> GetResponse()
        {
            if (Parameters != null && Parameters.Count > 0)
            {
                string urlParams = "";
                foreach (KeyValuePair<string,string> param in Parameters)
                {
                    if (!string.IsNullOrEmpty(urlParams)) { urlParams += "&"; }
                    // Values are URL-encoded, so quoted dates reach the service as quotes.
                    urlParams += param.Key + "=" + HttpUtility.UrlEncode(param.Value);
                }
                // Appends the query to URL itself, e.g. a dictionary holding lastid 15 turns URL
                // into "...?lastid=15".
                URL += "?" + urlParams;
            }

            // A new token source is made for each call, so a Cancel made before this point does
            // nothing.
            CancelSource = new CancellationTokenSource();
            HttpResponseMessage response = await ApiClient.GetInstance().HttpClient.GetAsync(URL, CancelSource.Token);
            // Any non-success status code becomes a Retreive error instead of returning a stream.
            if (!response.IsSuccessStatusCode)
            {
                throw new ApiErrorException(new ApiError(ApiError.ErrorType.Retreive, 
                    "Status check failed " + response.StatusCode.ToString()));
            }
            return await response.Content.ReadAsStreamAsync();
        }

        public virtual async Task<ApiResult> Execute()
        {
            Stream s = await GetResponse();
            return BuildResult(s);
        }

        protected virtual ApiResult BuildResult(Stream s)
        {
            // Default for requests that need no body, such as the status check, whose Execute
            // therefore yields null.
            return null;
        }

        public void Cancel()
        {
            if (CancelSource != null)
            {
                // Makes the pending GetAsync end with a cancellation exception, which Execute
                // passes on to its caller.
                CancelSource.Cancel();
            }
        }
    }


    internal abstract class ApiResult
    {
        protected ApiResult()
        {                    }        
    }

}
