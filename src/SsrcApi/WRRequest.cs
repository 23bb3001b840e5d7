/*
 * Requests the world records with no parameters and parses them with the inherited RecordsRequest
 * logic.
 */
using Vitesse.Data.Records;
using Vitesse.Json;

using Newtonsoft.Json.Linq;

namespace Vitesse.SsrcApi
{
    internal class WRRequest : RecordsRequest
    {
        private const string apiCall = "world_records.php";
        public WRRequest(ApiRequestCompletedHandler completionHandler)
            : base(apiCall, completionHandler, "")
        { }
    }
}
