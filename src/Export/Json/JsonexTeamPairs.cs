/*
 * Builds the start list for team races: one object per pair with its number and, when they are
 * assigned, the finishing and crossing teams. Each team lists its number, its name and a
 * participant object for each filled skater slot.
 */
using Newtonsoft.Json.Linq;
using Vitesse.Competition.Races.TeamRaces;
using Vitesse.Competition.Skaters;

namespace Vitesse.Export.Json
{
    class JsonexTeamPairs
    {
        private const string key_crossing = "crossing";
        private const string key_finishing = "finishing";
        private const string key_name = "name";
        private const string key_number = "number";
        private const string key_skaters = "skaters";

        static public JArray ToJson(TeamRace race)
        {
            var o = new JArray();

            foreach (var pair in race.Pairs)
            {
                var p = new JObject(
                        new JProperty(key_number, pair.Number)
                    );

                // A side with no team leaves its key out instead of writing null.
                if (pair.FinishingRacer.Team != null)
                {
                    p.Add(new JProperty(key_finishing, TeamToJson(pair.FinishingRacer.Team)));
                }

                if (pair.CrossingRacer.Team != null)
                {
                    p.Add(new JProperty(key_crossing, TeamToJson(pair.CrossingRacer.Team)));
                }

                o.Add(p);
            }

            return o;
        }

        /// <summary>
        /// Writes the skaters key even when it is an empty array.
        /// </summary>
        static private JObject TeamToJson(Team team)
        {
            var o = new JObject(
                    new JProperty(key_number, team.Number),
                    new JProperty(key_name, team.Name)
                );

            var skaters = new JArray();

            foreach (var skater in team.Skaters)
            {
                // Empty slots are skipped, so the array can be shorter than the team's slot list.
                if (skater.Skater != null)
                {
                    // No distance is passed, so these objects carry no times.
                    skaters.Add(
                            JsonexParticipant.ToJson(skater.Skater.Participant)
                        );
                }
            }

            o.Add(new JProperty(key_skaters, skaters));

            return o;
        }
    }
}
