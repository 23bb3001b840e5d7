/*
 * Fetches the track list, sending the ApiListInfo's update time and id as filters. It parses the
 * body with JsonTrackList into TrackListEntry items and turns any failure into a Parse
 * ApiErrorException.
 */
using System;
using System.IO;

using Vitesse.Data.Tracks;
using Vitesse.Json;

using Newtonsoft.Json.Linq;

namespace Vitesse.SsrcApiAsync
{
    internal class TrackListRequest : ApiListRequest
    {
        private const string apiCall = "track_list.php";
        
        public TrackListRequest(ApiListInfo info) 
            : base(apiCall, info) { }

        protected override ApiResult BuildResult(Stream s)
        {
            try
            {
                JObject o = (JObject)JToken.ReadFrom
                            (new Newtonsoft.Json.JsonTextReader(new StreamReader(s)));
                return new ApiListResult<TrackListEntry>(JsonTrackList.FromJson(o));                
            }
            catch (Exception e)
            {
                throw new ApiErrorException(new ApiError(ApiError.ErrorType.Parse, 
                    "Error parsing track list: " + e.Message));
            }
        }
    }
}
