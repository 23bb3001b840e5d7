/*
 * Fetches the latest application version details. The body's "vitesse" object supplies the major,
 * minor and build numbers and the notes, which become an AppVersionsResult holding a Version and
 * the notes text. Any parsing failure is rethrown as an ApiErrorException of type Parse.
 */
using System;
using System.IO;

using Vitesse.Json;

using Newtonsoft.Json.Linq;

namespace Vitesse.SsrcApiAsync
{
    internal class AppVersionsRequest : ApiRequest
    {
        private const string apiCall = "app_versions.php";

        private const string key_vitesse = "vitesse";

        private const string key_major = "major";
        private const string key_minor = "minor";
        private const string key_build = "build";
        private const string key_notes = "notes";

        /// <summary>
        /// No query parameters are sent.
        /// </summary>
        public AppVersionsRequest()
            : base(apiCall, null, ApiType.json)
        { }

        protected override ApiResult BuildResult(Stream s)
        {
            try
            {
                JObject o = (JObject)JToken.ReadFrom
                            (new Newtonsoft.Json.JsonTextReader(new StreamReader(s)));
                // Only the "vitesse" entry is read, and other keys in the response are ignored.
                JObject v = JsonParser.GetObject(o, key_vitesse);

                uint major = JsonParser.GetUInt(v, key_major);
                uint minor = JsonParser.GetUInt(v, key_minor);
                uint build = JsonParser.GetUInt(v, key_build);
                string notes = JsonParser.GetString(v, key_notes);

                return new AppVersionsResult(major, minor, build, notes);
            }
            catch (Exception e)
            {
                throw new ApiErrorException(new ApiError(ApiError.ErrorType.Parse, 
                    "Error parsing app versions: " + e.Message));
            }

        }
    }

    internal class AppVersionsResult : ApiResult
    {
        public Version Version { get; private set; }
        public string Notes { get; private set; }

        public AppVersionsResult(uint major, uint minor, uint build, string notes)
        {
            // e.g. major 2, minor 1 and build 7 give Version 2.1.7, with no revision part.
            Version = new Version(major, minor, build);
            Notes = notes;
        }
    }
        
}
