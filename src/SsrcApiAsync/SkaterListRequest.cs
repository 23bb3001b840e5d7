/*
 * Fetches the skater list with the given ApiListInfo filters plus options=1. It parses the body
 * into SkaterListEntry items and throws any parse failure as a Parse ApiErrorException.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;
using Vitesse.Json;
using Vitesse.Data.Skaters;

namespace Vitesse.SsrcApiAsync
{
    internal class SkaterListRequest: ApiListRequest
    {
        private const string apiCall = "skater_list.php";
        public SkaterListRequest(ApiListInfo info) 
            : base(apiCall, info, new Dictionary<string,string> { {"options", "1" } }) 
        {      }

        protected override ApiResult BuildResult(Stream s)
        {
            try
            {
                JObject o = (JObject)JToken.ReadFrom
                            (new Newtonsoft.Json.JsonTextReader(new StreamReader(s)));
                return new ApiListResult<SkaterListEntry>(JsonSkaterList.FromJson(o));
            }
            catch (Exception e)
            {
                throw new ApiErrorException(new ApiError(ApiError.ErrorType.Parse, 
                    "Error parsing skater list: " + e.Message));
            }
        }
    }
}
