/*
 * Turns a mass start race's start positions into a JSON array with one object per position, in the
 * order the race enumerates them. Each object holds the position's number and helmet and, when a
 * skater is assigned, the participant's details.
 */
using Newtonsoft.Json.Linq;

using Vitesse.Competition.Races.MassStart;
using Vitesse.Competition.Skaters;

namespace Vitesse.Export.Json
{
	///============================================================================
	class JsonexMassStartList
	{
		///------------------------------------------------------------------------
		private const string key_helmet = "helmet";
		private const string key_number = "number";
		private const string key_skater = "skater";

		///------------------------------------------------------------------------
		public static JArray ToJson(MassStartRace race)
		{
			JArray sa = new JArray();
			foreach (StartPosition p in race.StartPositions)
			{
				JObject sj = new JObject(
						new JProperty(key_number, p.Number),
						new JProperty(key_helmet, p.Racer.Helmet)
					);
				// An unassigned position still appears in the array, just without a "skater" key.
				if (p.Racer.Skater != null)
				{
					sj.Add(new JProperty(key_skater, JsonexParticipant.ToJson(p.Racer.Skater.Participant)));
				}

				sa.Add(sj);
			}
			return sa;
		}
	}
}
