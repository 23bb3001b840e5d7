/*
 * Asks for one skater's season bests from a given season start. It reads only the first entry of
 * the response's "seasons" array.
 */
using Vitesse.Data.Skaters;
using Vitesse.Json;

using Newtonsoft.Json.Linq;

namespace Vitesse.SsrcApi
{
    internal class SBRequest : SkaterBestsRequest
    {
        private const string apiCall = "season_bests.php";
        private const string arrayKey = "records";

        private const string keyJson_seasons = "seasons";
        private const string keyJson_start = "start";

        private ushort SeasonStart { get; set; }

        public SBRequest(ApiRequestCompletedHandler completionHandler, uint skaterId, ushort seasonStart)
            : base(apiCall, arrayKey, completionHandler, "")
        {
            SeasonStart = seasonStart;

            // Set after the base constructor because it combines two values, e.g. skater 42 gives
            // "skater=42&start=" followed by the seasonStart digits.
            Parameters = "skater=" + skaterId.ToString()
                +"&start=" + seasonStart.ToString();
        }

        protected override SkaterBests BestsFromJson(JObject o)
        {
            JArray a = (JArray)o[keyJson_seasons];
            // A missing or empty seasons array gives an empty SkaterBests. Otherwise the first
            // element is parsed using the inherited "records" key.
            if (a != null && a.Count > 0)
            {
                return base.BestsFromJson((JObject)a[0]);
            }
            return new SkaterBests();
        }
    }
}
