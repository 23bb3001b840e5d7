/*
 * Converts a skater's personal bests between a JSON array and SkaterBests. Each element holds a
 * required distance plus an optional time, date, location, competition name and an override word
 * that maps to SsrcOverride. Writing skips bests without a time and leaves out optional fields
 * that are blank or at their default. Each omitted field reads back as "", null or No, so the
 * format round-trips.
 */
using Newtonsoft.Json.Linq;
using System;
using Vitesse.Competition;
using Vitesse.Data;
using Vitesse.Data.Skaters;
using Vitesse.Json;
using Vitesse.Lib;

namespace Vitesse.Json
{
	///============================================================================
	class JsonSkaterBests
	{
		///========================================================================
		private const string keyJson_date = "date";
		private const string keyJson_distance = "distance";
		private const string keyJson_location = "location";
		private const string keyJson_name = "name";
		private const string keyJson_time = "time";
		private const string keyJson_override = "override";

		///------------------------------------------------------------------------
		private const string valJson_always = "always";
		private const string valJson_no = "no";
		private const string valJson_yes = "yes";

		///========================================================================
		public static SkaterBests FromJson(JArray bestsArray)
		{
			SkaterBests skaterBests = new SkaterBests();

			foreach (JToken o in bestsArray)
			{
				skaterBests.Add(BestFromJson(o));
			}
			return skaterBests;
		}
		///------------------------------------------------------------------------
		private static SkaterBest BestFromJson(JToken o)
		{
			RaceDistance distance = new RaceDistance(JsonParser.GetUShort(o,keyJson_distance));
			string time = JsonParser.GetString(o, keyJson_time, fallback: "");
			DateTime? date = JsonParser.GetDate(o, keyJson_date, required:false);
			string location = JsonParser.GetString(o, keyJson_location, fallback: "");
			string name = JsonParser.GetString(o, keyJson_name, fallback: "");

			// The override word is lowercased before matching, so "YES" gives Yes and "Always"
			// gives Always. A missing key falls back to "no", and any unrecognised word also gives
			// No.
			string ovr = JsonParser.GetString(o, keyJson_override, fallback: valJson_no).ToLower();
			SsrcOverride ssrcOverride = SsrcOverride.No;
			switch (ovr)
			{
				case valJson_yes:
					ssrcOverride = SsrcOverride.Yes;
					break;
				case valJson_always:
					ssrcOverride = SsrcOverride.Always;
					break;
				default:
					break;
			}

			return new SkaterBest(distance, time, location, date, name, ssrcOverride);
		}

		///------------------------------------------------------------------------
		public static JArray ToJson(SkaterBests bests)
		{
			JArray array = new JArray();
			foreach(SkaterBest best in bests)
			{
				// Bests without a set time are not written, so the array holds only timed entries.
				if(best.Time.IsSet)
				{ array.Add(BestToJson(best)); }
			}
			return array;
		}
		///------------------------------------------------------------------------
		private static JObject BestToJson(SkaterBest best)
		{
			JObject bestJson = new JObject(
				new JProperty(keyJson_distance, best.Distance.Distance));
			if (best.Time.IsSet)
			{ bestJson.Add(new JProperty(keyJson_time, best.Time.TimeStr)); }
			if (best.Date.HasValue)
			{ bestJson.Add(new JProperty(keyJson_date, DateFormatter.DBDate(best.Date.Value)));}
			if (!string.IsNullOrWhiteSpace(best.Location))
			{ bestJson.Add(new JProperty(keyJson_location, best.Location)); }
			// CompetitionName is stored under the key "name", the same key BestFromJson reads it
			// from.
			if (!string.IsNullOrWhiteSpace(best.CompetitionName))
			{ bestJson.Add(new JProperty(keyJson_name, best.CompetitionName)); }
			// Only Yes and Always are written; No is the default on reading, so leaving the key
			// out keeps that value.
			if (best.SsrcOverride != SsrcOverride.No)
			{ bestJson.Add(new JProperty(keyJson_override, ((best.SsrcOverride == SsrcOverride.Always) ? valJson_always : valJson_yes))); }
			return bestJson;
		}
	}
}
