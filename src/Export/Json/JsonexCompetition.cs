/*
 * Builds the export object for a competition. The "info" object is always present, while "skaters"
 * and "races" are added only when requested, so one call can produce any mix of the three
 * sections.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Vitesse.Competition;
using Vitesse.Competition.Races;
using Vitesse.Data;

namespace Vitesse.Export.Json
{
	///============================================================================
	class JsonexCompetition
	{
		private const string key_info = "info";
		private const string key_races = "races";
		private const string key_skaters = "skaters";

		///------------------------------------------------------------------------
		public static JObject ToJson(
			Competition.Competition competition,
			IEnumerable<Race> races = null,
			bool participants = false)
		{
			JObject json = new JObject(
					new JProperty(key_info, JsonexCompetitionInfo.ToJson(competition))
				);
			if (participants)
			{ json.Add(new JProperty(key_skaters, JsonexParticipants.ToJson(competition.Participants))); }
			// Only a null races argument leaves the section out; an empty collection still
			// produces an empty "races" array.
			if (races != null)
			{ json.Add(new JProperty(key_races, JsonexRaces.ToJson(races))); }

			return json;
		}
	}
}
