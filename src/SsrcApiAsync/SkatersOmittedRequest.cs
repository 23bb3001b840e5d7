/*
 * Fetches the ids of omitted skaters as a list of uint. It passes no ApiListInfo, so neither
 * lastupdated nor lastid is sent and the full list is requested each time. Parse failures become
 * Parse errors.
 */
using System;
using System.IO;

using Vitesse.Json;
using Newtonsoft.Json.Linq;

namespace Vitesse.SsrcApiAsync
{
    internal class SkatersOmittedRequest : ApiListRequest
    {
        private const string apiCall = "skaters_omitted.php";
        
        public SkatersOmittedRequest()
            : base(apiCall)
        { }

        protected override ApiResult BuildResult(Stream s)
        {
            try
            {
                JObject o = (JObject)JToken.ReadFrom
                            (new Newtonsoft.Json.JsonTextReader(new StreamReader(s)));

                return new ApiListResult<uint>(JsonSkatersOmitted.FromJson(o));
            }
            catch (Exception e)
            {
                throw new ApiErrorException(new ApiError(ApiError.ErrorType.Parse,
                    "Error parsing omitted skaters list: " + e.Message));
            }
        }
    }
}
