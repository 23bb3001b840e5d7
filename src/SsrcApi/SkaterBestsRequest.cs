/*
 * Shared base for requests that return one skater's best times. On success it parses the body,
 * reads the skater id from "skater" and the bests from the array named by ArrayKey. It then
 * replaces the raw result with a SkaterBestsResult before the base request reports it.
 */
using System;
using System.IO;

using Vitesse.Data.Skaters;
using Vitesse.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Vitesse.SsrcApi
{
    /// <summary>
    /// Typed success result, which keeps Success true through the parameterless ApiResult
    /// constructor.
    /// </summary>
    internal class SkaterBestsResult : ApiResult
    {
        public uint SkaterId { get; private set; }
        public SkaterBests Bests { get; private set; }
        public SkaterBestsResult(uint skaterId, SkaterBests bests)
        {
            SkaterId = skaterId;
            Bests = bests;
        }
    }

    internal abstract class SkaterBestsRequest : ApiRequest
    {
        /// <summary>
        /// Name of the JSON array holding the times, e.g. "records" or "times".
        /// </summary>
        public string ArrayKey { get; private set; }

        private const string keyJson_skater = "skater";
        
        public SkaterBestsRequest(string apiCall, string arrayKey,
            ApiRequestCompletedHandler completionHandler, string parameters = "")
            : base(apiCall, completionHandler, parameters, 2000, ApiType.json)
        {
            ArrayKey = arrayKey;
        }

        protected override void OnApiRequestCompleted(ApiResult result)
        {
            if (result.Success)
            {
                try
                {
                    JObject o = (JObject)JToken.ReadFrom
                        (new JsonTextReader(new StringReader(result.Data)));

                    // The skater id comes from the response, not from the request parameters.
                    uint skaterId = JsonParser.GetUInt(o, keyJson_skater);
                    SkaterBests bests = BestsFromJson(o);

                    result = new SkaterBestsResult(skaterId, bests);
                }
                catch (Exception e)
                {
                    // Any exception from parsing or from BestsFromJson becomes a Parse error.
                    result =  new ApiResult(ApiError.ErrorType.Parse,
                        "Error parsing skater bests - " + e.Message);
                }
            }

            base.OnApiRequestCompleted(result);
        }
        
        protected virtual SkaterBests BestsFromJson(JObject o)
        {
            // Override point for responses that nest the array, as SBRequest does.
            return JsonSkaterBests.FromJson((JArray)o[ArrayKey]);
        }
    }
}
