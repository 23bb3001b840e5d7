/*
 * Turns a pairs race into a JSON array with one object per pair. Each object holds the pair's
 * number, an optional quad flag, and the inner and outer participants, each serialized together
 * with the race's distance.
 */
using Newtonsoft.Json.Linq;

using Vitesse.Competition.Races.PairsRace;
using Vitesse.Competition.Skaters;

namespace Vitesse.Export.Json
{
	///============================================================================
	class JsonexPairs
	{
		///------------------------------------------------------------------------
		private const string key_inner = "inner";
		private const string key_number = "number";
		private const string key_outer = "outer";
		private const string key_quad = "quad";

		///------------------------------------------------------------------------
		public static JArray ToJson(PairsRace race)
		{
			JArray pa = new JArray();
			foreach (Pair p in race.Pairs)
			{
				JObject pj = new JObject(
						new JProperty(key_number, p.Number));
				
				// The quad flag is written as its integer value and only when it is set; None is
				// shown by the key being absent.
				if (p.Quad != Pair.QuadFlag.None)
				{
					pj.Add(new JProperty(key_quad, (int)p.Quad));
				}
				if (p.InnerRacer.Skater != null)
				{
					pj.Add(new JProperty(key_inner, JsonexParticipant.ToJson(p.InnerRacer.Skater.Participant, race.Distance)));
				}
				if (p.OuterRacer.Skater != null)
				{
					pj.Add(new JProperty(key_outer, JsonexParticipant.ToJson(p.OuterRacer.Skater.Participant, race.Distance)));
				}

				pa.Add(pj);
			}
			return pa;
		}
	}
}
