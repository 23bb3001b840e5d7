/*
 * Builds the query for a skater's seed times between two dates and leaves parsing of the "times"
 * array to SkaterBestsRequest. isu adds filter=1, and a TrackFilter can add a track list or a
 * track type.
 */
using System;

using Vitesse.Competition.Tracks;
using Vitesse.Data.Skaters;
using Vitesse.Data.Tracks;
using Vitesse.Json;
using Vitesse.Lib;

using Newtonsoft.Json.Linq;

namespace Vitesse.SsrcApi
{
    internal class SeedTimesRequest : SkaterBestsRequest
    {
        private const string apiCall = "seed_times.php";
        private const string arrayKey = "times";

        public SeedTimesRequest(ApiRequestCompletedHandler completionHandler, uint skaterId, 
            DateTime startDate, DateTime endDate, bool isu = false, TrackFilter trackFilter = null)
            : base(apiCall, arrayKey, completionHandler, "")
        {
            // Both dates are wrapped in double quotes in the query, and options=1 is always sent.
            Parameters = "skater=" + skaterId.ToString()
                + "&start=\"" + DateFormatter.DBDate(startDate)
                + "\"&end=\"" + DateFormatter.DBDate(endDate)
                + "\"&options=1";

            if (isu)
            {
                Parameters += "&filter=1";
            }

            if (trackFilter != null)
            {
                // A track list takes precedence over a type filter, so at most one of them is
                // sent.
                if (trackFilter.ListFilterSet)
                {
                    string tracks = "";
                    foreach (TrackListEntry track in trackFilter.Tracks)
                    {
                        // Joins ids with commas, e.g. tracks 3 and 7 give "3,7". The Only action
                        // sends them as itrack, and any other action sends them as xtrack.
                        if (!string.IsNullOrEmpty(tracks)) { tracks += ","; }
                        tracks += track.Id.ToString();
                    }
                    Parameters += (trackFilter.Action == TrackFilter.FilterAction.Only ? 
                        "&itrack=" : "&xtrack=") + tracks;
                }
                else if (trackFilter.TypeFilterSet)
                {                    
                    Parameters += "&itype=" + trackFilter.TypeFilter.ToString();
                }
            }
        }
    }
}
