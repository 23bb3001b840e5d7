/*
 * Converts track records between JSON and the Records structure. Reading parses each array element
 * into a Record and derives its category from the "gender" and "age" strings. It files the record
 * under that category and distance only when the distance is a record distance, and skips other
 * entries without error. Writing walks every category's records and emits only those with a time.
 * It uses the same gender and age strings, so the output reads back into the same categories.
 */
using Newtonsoft.Json.Linq;
using System;
using Vitesse.Data;
using Vitesse.Data.Records;
using Vitesse.Json;
using Vitesse.Lib;
using static Vitesse.Data.Records.Record;

namespace Vitesse.Json
{
	///============================================================================
	class JsonRecords
	{
		///========================================================================
		public const string keyJson_records = "records";
		private const string keyJson_age = "age";
		private const string keyJson_country = "country";
		private const string keyJson_date = "date";
		private const string keyJson_distance = "distance";
		private const string keyJson_familyname = "familyname";
		private const string keyJson_gender = "gender";
		private const string keyJson_givenname = "givenname";
		private const string keyJson_id = "id";
		private const string keyJson_location = "location";
		private const string keyJson_skater = "skater";
		private const string keyJson_time = "time";
		private const string valJson_sr = "sr";
		private const string valJson_jr = "jr";

		///========================================================================
		public static Records FromJson(JArray array)
		{
			Records records = new Records();
			foreach (JToken token in array)
			{
				Record record = RecordFromJson(token);
				// An entry whose distance fails Record.IsRecordDistance is dropped here rather
				// than rejected, so one odd distance does not fail the whole list.
				if(Record.IsRecordDistance(record.Distance))
				{ records[record.Category][record.Distance].Update(record); }
			}

			return records;
		}
		///------------------------------------------------------------------------
		private static Record RecordFromJson(JToken o)
		{
			// Distance, gender and age are required. Time and location default to "", and date and
			// skater may be absent.
			RaceDistance distance = new RaceDistance(JsonParser.GetUShort(o,keyJson_distance));
			RecordCategory category = CategoryFromJson(o);
			string time = JsonParser.GetString(o, keyJson_time, fallback: "");
			DateTime? date = JsonParser.GetDate(o, keyJson_date, required: false);
			string location = JsonParser.GetString(o, keyJson_location, fallback: "");
			RecordHolder skater = null;
			if (o[keyJson_skater] != null)
			{
				skater = RecordHolderFromJson(o[keyJson_skater]);
			}
			return new Record(category, distance, time,location, date, skater);
		}
		///------------------------------------------------------------------------
		private static RecordCategory CategoryFromJson(JToken o)
		{
			string gender = JsonParser.GetString(o, keyJson_gender);
			string age = JsonParser.GetString(o, keyJson_age);
			// Comparisons are exact and case-sensitive. Gender "f" means ladies and any other
			// value means men; age "jr" means junior and any other value, including "sr", means
			// senior. For example, "f" with "sr" gives Ladies, and "F" with "jr" gives JrMen.
			if (gender.Equals("f"))
			{
				if (age.Equals(valJson_jr))
				{ return RecordCategory.JrLadies; }
				return RecordCategory.Ladies;
			}
			if (age.Equals(valJson_jr))
			{ return RecordCategory.JrMen; }
			return RecordCategory.Men;
		}
		///------------------------------------------------------------------------
		private static RecordHolder RecordHolderFromJson(JToken o)
		{
			string familyName = JsonParser.GetString(o, keyJson_familyname, fallback: "");
			string givenName = JsonParser.GetString(o, keyJson_givenname, fallback: "");
			string country = JsonParser.GetString(o, keyJson_country, fallback: "");
			return new RecordHolder(familyName, givenName, country);
		}

		///------------------------------------------------------------------------
		public static JArray ToJson(Records records)
		{
			JArray array = new JArray();
			foreach (CategoryRecords r in records)
			{
				foreach (Record record in r)
				{
					// Records without a set time are left out, so unfilled slots in the structure
					// produce no JSON.
					if (record.Time.IsSet)
					{ array.Add(RecordToJson(record)); }
				}
			}
			return array;
		}
		///------------------------------------------------------------------------
		private static JObject RecordToJson(Record r)
		{
			// This is the inverse of CategoryFromJson: JrLadies and Ladies map to "f", and the two
			// junior categories map to "jr", so each category survives a round trip.
			string gender =
				(((r.Category == RecordCategory.JrLadies) || (r.Category == RecordCategory.Ladies)) ? "f" : "m");
			string age =
				((r.Category == RecordCategory.JrLadies) || (r.Category == RecordCategory.JrMen)) ? valJson_jr : valJson_sr;

			JObject recordJson = new JObject(
				new JProperty(keyJson_gender, gender),
				new JProperty(keyJson_age, age),
				new JProperty(keyJson_distance, r.Distance.Distance)
				);
			if (r.Time.IsSet)
			{ recordJson.Add(new JProperty(keyJson_time, r.Time.TimeStr)); }
			if (r.Date.HasValue)
			{ recordJson.Add(new JProperty(keyJson_date, DateFormatter.DBDate(r.Date.Value))); }
			// A blank or whitespace location is left out, and reading it back yields "" through
			// the parser's fallback.
			if (!string.IsNullOrWhiteSpace(r.Location))
			{ recordJson.Add(new JProperty(keyJson_location, r.Location)); }
			// A holder flagged as unknown is omitted, the same as having no holder.
			if ((r.Skater != null) && !r.Skater.IsUnknown)
			{ recordJson.Add(new JProperty(keyJson_skater, RecordHolderToJson(r.Skater))); }

			return recordJson;
		}
		///------------------------------------------------------------------------
		private static JObject RecordHolderToJson(RecordHolder skater)
		{
			JObject skaterJson = new JObject(
				new JProperty(keyJson_familyname, skater.FamilyName),
				new JProperty(keyJson_givenname, skater.GivenName),
				new JProperty(keyJson_country, skater.Country));

			return skaterJson;
		}
	}
}
