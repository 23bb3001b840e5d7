/*
 * Fetches the country list, sending the ApiListInfo's last update time and last id as filters. It
 * parses the body with JsonCountryList into an ApiListResult of CountryListEntry items, and turns
 * any failure into a Parse ApiErrorException.
 */
using System;
using System.IO;

using Vitesse.Data.Countries;
using Vitesse.Json;

using Newtonsoft.Json.Linq;

namespace Vitesse.SsrcApiAsync
{
    internal class CountryListRequest : ApiListRequest
    {
        private const string apiCall = "country_list.php";
        
        public CountryListRequest(ApiListInfo info) 
            : base(apiCall, info)
        {     }

        protected override ApiResult BuildResult(Stream s)
        {
            try
            {
                JObject o = (JObject)JToken.ReadFrom
                            (new Newtonsoft.Json.JsonTextReader(new StreamReader(s)));

                return new ApiListResult<CountryListEntry>(JsonCountryList.FromJson(o));
            }
            catch (Exception e)
            {
                throw new ApiErrorException(new ApiError(ApiError.ErrorType.Parse, 
                    "Error parsing country list: " + e.Message));
            }
        }
    }

}
