/*
 * Serializes a competition's header for export: its name, start and end dates formatted through
 * DateFormatter.DBDate, and a nested track object. The track is built in its own helper so that
 * optional fields can be added after the object is constructed.
 */
using Newtonsoft.Json.Linq;
using Vitesse.Competition;
using Vitesse.Data;
using Vitesse.Lib;

namespace Vitesse.Export.Json
{
	///============================================================================
	class JsonexCompetitionInfo
	{
		///------------------------------------------------------------------------
		private const string key_end =	"end";
		private const string key_location = "location";
		private const string key_name = "name";
		private const string key_start = "start";
		private const string key_track = "track";
		private const string key_venue = "venue";

		///------------------------------------------------------------------------
		public static JObject ToJson(Competition.Competition competition)
		{
			return new JObject(
					new JProperty(key_name, competition.Name),
					new JProperty(key_start, DateFormatter.DBDate(competition.StartDate)),
					new JProperty(key_end, DateFormatter.DBDate(competition.EndDate)),
					new JProperty(key_track, TrackToJson(competition))
				);
		}
		///------------------------------------------------------------------------
		private static JObject TrackToJson(Competition.Competition competition)
		{
			JObject json = new JObject(
					new JProperty(key_location, competition.Track.Location)
				);
			// Venue is optional, and a null or empty value leaves the key out rather than writing
			// an empty string; location is always written.
			if (!string.IsNullOrEmpty(competition.Track.Venue))
			{
				json.Add(new JProperty(key_venue, competition.Track.Venue));
			}
			return json;
		}
	}
}
