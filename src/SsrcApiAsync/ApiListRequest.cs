/*
 * Adds incremental-fetch parameters to list requests. ApiListInfo remembers the newest update time
 * and the highest id seen. ApiListRequest sends them to the service as the lastupdated and lastid
 * query values.
 */
using System;
using System.Collections.Generic;

using Vitesse.Lib;

namespace Vitesse.SsrcApiAsync
{
    internal class ApiListInfo
    {
        public DateTime LastUpdated { get; set; }
        public uint LastId { get; set; }

        public ApiListInfo(DateTime? lastUpdated = null, uint lastId = 0)
        {
            LastUpdated = lastUpdated == null ? DateTime.MinValue : lastUpdated.Value;
            LastId = lastId;
        }

        /// <summary>
        /// Raises each field separately to the larger value, e.g. ids 10 and 15 leave LastId at 15,
        /// while the later of the two timestamps is kept.
        /// </summary>
        public void MaxOf(ApiListInfo other)
        {
            if (LastUpdated.CompareTo(other.LastUpdated) < 0)
            { LastUpdated = other.LastUpdated; }

            if (LastId < other.LastId)
            { LastId = other.LastId; }
        }

        public void Clear()
        {
            LastUpdated = DateTime.MinValue;
            LastId = 0;
        }

    }

    internal abstract class ApiListRequest : ApiRequest
    {
        public ApiListRequest(string apiCall, DateTime? lastUpdated = null,
            uint lastId = 0, Dictionary<string, string> parameters = null,
            ApiType api = ApiType.json)
            : base(apiCall, parameters, api)
        {
            // Subclasses may pass null, so a dictionary is created before keys are added. A
            // dictionary that is passed in is modified in place.
            if (Parameters == null)
            { Parameters = new Dictionary<string, string>(); }

            if (lastUpdated != null)
            {
                // DateTime.MinValue stands for "never updated" and is not sent. Any other value is
                // wrapped in double quotes.
                if (lastUpdated.Value.CompareTo(DateTime.MinValue) != 0)
                {                    
                    Parameters["lastupdated"] = "\"" + DateFormatter.DBDateAndTime(lastUpdated.Value) + "\"";
                }
            }

            // An id of 0 is also left out, so a fresh ApiListInfo sends neither filter.
            if (lastId != 0)
            {
                Parameters["lastid"] = lastId.ToString();
            }
        }

        public ApiListRequest(string apiCall, ApiListInfo listInfo, 
            Dictionary<string, string> parameters = null, ApiType api = ApiType.json)
            : this(apiCall, listInfo.LastUpdated, listInfo.LastId, parameters, api)
        {}
    }
}
