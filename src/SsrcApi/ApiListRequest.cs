/*
 * Adds incremental-fetch filters to an API request just before it runs. The stored last-updated
 * time and last id are appended to the parameter string, and then the base request executes.
 */
using System;

using Vitesse.Lib;

namespace Vitesse.SsrcApi
{
    abstract class ApiListRequest: ApiRequest
    {
        private DateTime? LastUpdated { get; set; }
        private uint LastId { get; set; }

        public ApiListRequest(string apiCall, ApiRequestCompletedHandler completionHandler, DateTime? lastUpdated = null, uint lastId = 0, string parameters = "", int bufferSize = 2000, ApiType api = ApiType.json)
            : base(apiCall, completionHandler, parameters, bufferSize, api)
        {
            LastUpdated = lastUpdated;
            LastId = lastId;
        }

        public ApiListRequest(string apiCall, ApiRequestCompletedHandler completionHandler, ApiListInfo listInfo, string parameters = "", int bufferSize = 2000, ApiType api = ApiType.json)
            : this(apiCall, completionHandler, listInfo.LastUpdated, listInfo.LastId, parameters, bufferSize, api) { }

        public override void Execute()
        {
            string parms = this.Parameters;
            // Both null and DateTime.MinValue mean there is no time filter, so a cleared
            // ApiListInfo adds nothing here.
            if (LastUpdated != null)
                if (LastUpdated.Value.CompareTo(DateTime.MinValue) != 0)
                {
                    // "&" is inserted only when earlier parameters exist; e.g. Parameters "race=3"
                    // with LastId 42 becomes "race=3&lastid=42", while empty Parameters give just
                    // "lastid=42".
                    if (!parms.Equals("")) parms += "&";
                    // The time is formatted by DateFormatter.DBDateAndTime and wrapped in double
                    // quotes.
                    parms += "lastupdated=\"" + DateFormatter.DBDateAndTime(LastUpdated.Value) + "\"";
                }
            if (LastId != 0)
            {
                if (!parms.Equals("")) parms += "&";
                parms += "lastid=" + LastId.ToString();
            }
            // The extended string replaces Parameters before the base request runs.
            Parameters = parms;
            base.Execute();
        }
    }
}
