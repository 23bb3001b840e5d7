/*
 * Converts a skater list between JSON and an ApiList of entries. List metadata goes through
 * JsonListInfo, and the entries go in a required "skaters" array. Per-skater keys are short
 * abbreviated names shared by the reader and the writer, so both sides stay in step.
 */
using Newtonsoft.Json.Linq;
using System;
using Vitesse.Data.Skaters;
using Vitesse.Lib;
using Vitesse.SsrcApiAsync;

namespace Vitesse.Json
{
	///============================================================================
	class JsonSkaterList
	{
		///------------------------------------------------------------------------
		private const string keyJson_skaters = "skaters";
		/// <summary>
		/// Changing any of these values changes the format for both reading and writing.
		/// </summary>
		private const string keyJson_country = "cn";
		private const string keyJson_dob = "db";
		private const string keyJson_familyname = "fn";
		private const string keyJson_gender = "g";
		private const string keyJson_givenname = "gn";
		private const string keyJson_id = "id";
		private const string keyJson_suffix = "sf";
		private const string keyJson_familynative = "fx";
		private const string keyJson_givennative = "gx";

		///------------------------------------------------------------------------
		public static ApiList<SkaterListEntry> FromJson(JObject o)
		{
			ApiList<SkaterListEntry> skaters = new ApiList<SkaterListEntry>();
			skaters.Info.MaxOf(JsonListInfo.FromJson(o));

			foreach (JToken token in JsonParser.GetArray(o, keyJson_skaters))
			{
				SkaterListEntry skater = SkaterFromJson(token);
				skaters.Add(skater);
			}
			return skaters;
		}
		///------------------------------------------------------------------------
		private static SkaterListEntry SkaterFromJson (JToken o)
		{
			// Id, country and gender are required and throw ParseError when absent. The names,
			// suffix and both native name fields default to "", and date of birth may be missing.
			uint id = JsonParser.GetUInt(o, keyJson_id);
			string family = JsonParser.GetString(o, keyJson_familyname, fallback: "");
			string given = JsonParser.GetString(o, keyJson_givenname, fallback: "");
			string suffix = JsonParser.GetString(o, keyJson_suffix, fallback: "");
			string country = JsonParser.GetString(o, keyJson_country);
			string familyNative = JsonParser.GetString(o, keyJson_familynative, fallback: "");
			string givenNative = JsonParser.GetString(o, keyJson_givennative, fallback: "");
			// Gender is compared case-insensitively with "m", and any other value, such as "f" or
			// "x", gives female (male is false).
			bool male =
				JsonParser.GetString(o, keyJson_gender)
				.ToLower().Equals("m")
				? true : false;
			DateTime? dob = JsonParser.GetDate(o, keyJson_dob, required: false);
			return new SkaterListEntry(
					id, family, given, suffix, country, male, dob, "", familyNative, givenNative);
		}
		///------------------------------------------------------------------------
		public static JObject ToJson(ApiList<SkaterListEntry> skaters)
		{
			JObject json = new JObject();
			JsonListInfo.ToJson(skaters.Info, json);
			JArray skatersArray = new JArray();
			foreach (SkaterListEntry s in skaters)
			{
				skatersArray.Add(SkaterToJson(s));
			}
			json.Add(new JProperty(keyJson_skaters, skatersArray));

			return json;
		}
		///------------------------------------------------------------------------
		private static JObject SkaterToJson(SkaterListEntry skater)
		{
			// FamilyLatin and GivenLatin are written under "fn" and "gn", the keys the reader
			// passes to the constructor as the family and given names.
			JObject json = new JObject(
				new JProperty(keyJson_id, skater.Id),
				new JProperty(keyJson_familyname, skater.FamilyLatin),
				new JProperty(keyJson_givenname, skater.GivenLatin));
			// Suffix, date of birth and the native names are written only when present, and the
			// reader's fallbacks restore them as "" or null.
			if (!string.IsNullOrWhiteSpace(skater.Suffix))
			{ json.Add(new JProperty(keyJson_suffix, skater.Suffix)); }
			// Country and gender are always written because the reader requires them.
			json.Add(new JProperty(keyJson_country, skater.Country));
			json.Add(new JProperty(keyJson_gender, (skater.Male ? "m" : "f")));
			if (skater.DateOfBirth.HasValue)
			{
				json.Add(new JProperty(keyJson_dob, 
				DateFormatter.DBDate(skater.DateOfBirth.Value)));
			}
			if (!string.IsNullOrWhiteSpace(skater.FamilyNative))
			{ json.Add(new JProperty(keyJson_familynative, skater.FamilyNative)); }
			if (!string.IsNullOrWhiteSpace(skater.GivenNative))
			{ json.Add(new JProperty(keyJson_givennative, skater.GivenNative)); }
			return json;
		}
	}
}
