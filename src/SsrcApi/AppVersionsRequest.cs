/*
 * Calls app_versions.php and, on success, turns the JSON reply into an AppVersionsResult with
 * major, minor and build numbers and release notes. The values come from the object under
 * "vitesse" through JsonParser helpers. Any exception while parsing replaces the result with a
 * parse-error ApiResult, and in every case the base completion handling runs last.
 */
using System.IO;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Vitesse.Json;

namespace Vitesse.SsrcApi
{
    class AppVersionsRequest: ApiRequest
    {
        private const string apiCall = "app_versions.php";

        private const string key_vitesse = "vitesse";
        private const string key_major = "major";
        private const string key_minor = "minor";
        private const string key_build = "build";
        private const string key_notes = "notes";

        public AppVersionsRequest(ApiRequestCompletedHandler callback)
            : base(apiCall, callback)
        {
        }

        protected override void OnApiRequestCompleted(ApiResult result)
        {
            if (result.Success)
                try
                {
                    // Expects a top-level JSON object whose "vitesse" object holds major, minor,
                    // build and notes.
                    JObject dataObj = JsonParser.GetObject((JObject)JToken.ReadFrom(new JsonTextReader(new StringReader(result.Data))), key_vitesse);
                    result = new AppVersionsResult(JsonParser.GetUInt(dataObj, key_major), JsonParser.GetUInt(dataObj, key_minor), JsonParser.GetUInt(dataObj, key_build), JsonParser.GetString(dataObj, key_notes));
                }
                catch (System.Exception ex)
                {
                    result = new ApiResult(ApiError.ErrorType.Parse, "Error parsing app versions - " + ex.Message);
                }
            // Results that were not successful pass through unchanged.
            base.OnApiRequestCompleted(result);
        }
    }
}
