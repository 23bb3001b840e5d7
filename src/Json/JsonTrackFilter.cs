/*
 * Converts a TrackFilter to and from JSON. Reading starts from a fresh filter, defaults every flag
 * to true and the action to only, and resolves track ids through the TrackList singleton. Writing
 * emits every flag, the action and the ids of the filter's tracks, which the reader resolves
 * again.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Vitesse.Competition.Tracks;
using Vitesse.Data.Tracks;

namespace Vitesse.Json
{
    class JsonTrackFilter
    {        
        const string   keyJson_action        = "action";
        const string   keyJson_covered       = "covered";
        const string   keyJson_highalt       = "highalt";
        const string   keyJson_indoor        = "indoor";
        const string   keyJson_lowalt        = "lowalt";
        const string   keyJson_outdoor       = "outdoor";
        const string   keyJson_tracks        = "tracks";

        const string   valJson_actionOnly    = "only";
        const string   valJson_actionExclude = "exclude";        

        public static TrackFilter FromJson(JObject json)
        {
            TrackFilter filter = new TrackFilter(null);

            filter.Indoor      = JsonParser.GetBool  (json, keyJson_indoor,    null, true);
            filter.Outdoor     = JsonParser.GetBool  (json, keyJson_outdoor,   null, true);
            filter.Covered     = JsonParser.GetBool  (json, keyJson_covered,   null, true);
            filter.HighAlt     = JsonParser.GetBool  (json, keyJson_highalt,   null, true);
            filter.LowAlt      = JsonParser.GetBool  (json, keyJson_lowalt,    null, true);

            // The comparison is case-sensitive: only the exact text exclude gives Exclude, and an
            // absent key or any other text gives Only.
            if (JsonParser.GetString(json, keyJson_action, null, valJson_actionOnly).Equals(valJson_actionExclude))
            {
                filter.Action = TrackFilter.FilterAction.Exclude;
            }
            else
            {
                filter.Action = TrackFilter.FilterAction.Only;
            }

            // Unreadable ids, unknown ids and repeats are dropped. A failing cast or lookup is
            // swallowed by the empty catch, and a null entry or one already listed is not added.
            // An absent or empty array skips ReplaceTracks, leaving the tracks as the new filter
            // was built.
            JArray jTracks = JsonParser.GetArray(json, keyJson_tracks, null, false);
            if (jTracks != null && jTracks.Count > 0)
            {
                List<TrackListEntry> tracks = new List<TrackListEntry>();
                TrackList trackList = TrackList.GetInstance();
                foreach (var t in jTracks)
                {
                    try
                    {
                        UInt16 t_id = (UInt16)t;
                        TrackListEntry tle = trackList[t_id];
                        if (tle != null && !tracks.Contains(tle))
                        {
                            tracks.Add(tle);
                        }
                    }
                    catch { }
                }
                filter.ReplaceTracks(tracks);
            }

            return filter;
        }

        /// <summary>
        /// Parses a JSON string. Any failure, whether in parsing or in reading the object, returns
        /// a fresh TrackFilter(null) instead of throwing.
        /// </summary>
        public static TrackFilter FromJson(string jsonStr)
        {
            try
            {
                return FromJson(JObject.Parse(jsonStr));
            }
            catch
            {
                return new TrackFilter(null);
            }
        }

        public static JObject ToJson(TrackFilter filter)
        {

            // A null filter gives an empty object, which FromJson reads as all flags true, action
            // only and no track replacement.
            if (filter != null)
            {
                JArray trackArray = new JArray();
                foreach (var t in filter.Tracks)
                {
                    trackArray.Add(t.Id);
                }

                JObject o = new JObject(
                    new JProperty(keyJson_indoor,     filter.Indoor ),
                    new JProperty(keyJson_outdoor,    filter.Outdoor),
                    new JProperty(keyJson_covered,    filter.Covered),
                    new JProperty(keyJson_highalt,    filter.HighAlt),
                    new JProperty(keyJson_lowalt,     filter.LowAlt ),
                    new JProperty(keyJson_action,     filter.Action == TrackFilter.FilterAction.Exclude ? valJson_actionExclude : valJson_actionOnly),
                    new JProperty(keyJson_tracks,     trackArray)
                );

                return o;
            }
            else
            {
                return new JObject();
            }
        }
    }
}
