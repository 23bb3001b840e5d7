/*
 * Calls status.php with no parameters and no parsing, so the completion handler gets the raw
 * ApiResult. Connection looks only at its Success flag.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Vitesse.Json;
using Vitesse.Data;
using Vitesse.Data.Skaters;
using Vitesse.Data.Records;
using Vitesse.Data.Tracks;

namespace Vitesse.SsrcApi
{
    internal class StatusRequest : ApiRequest
    {
        private const string apiCall = "status.php";
        public StatusRequest(ApiRequestCompletedHandler callback)
            : base(apiCall, callback, "", 2000, ApiType.json)
        {
            
        }
    }
}
