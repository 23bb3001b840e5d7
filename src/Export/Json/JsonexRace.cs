/*
 * Converts a race to a JSON object with type, id, distance, gender, date, name and a start list.
 * The runtime class of the race picks both the type string and the start-list builder: pairs, mass
 * start or team. Team races are further split by distance category into team pursuit or team
 * sprint. Any other kind of race gets "unknown" and an empty start list.
 */
using System;
using Newtonsoft.Json.Linq;
using Vitesse.Competition.Races;
using Vitesse.Competition.Races.MassStart;
using Vitesse.Competition.Races.PairsRace;
using Vitesse.Competition.Races.TeamRaces;
using Vitesse.Data;
using Vitesse.Lib;

namespace Vitesse.Export.Json
{
    class JsonexRace
    {
        private const string key_date = "date";
        private const string key_distance = "distance";
        private const string key_gender = "gender";
        private const string key_id = "id";
        private const string key_name = "name";
        private const string key_startlist = "startlist";
        private const string key_type = "type";

        private const string val_genderLadies = "ladies";
        private const string val_genderMen = "men";
        private const string val_genderMixed = "mixed";
        private const string val_typePairs = "pairs";
        private const string val_typeMassStart = "massstart";
        private const string val_typeTeamPursuit = "teampursuit";
        private const string val_typeTeamSprint = "teamsprint";
        private const string val_typeUnknown = "unknown";

        static public JObject ToJson(Race race)
        {
            // Only the numeric distance is written; its category comes through the type string.
            // The date goes through DateFormatter.DBDate.
            var o = new JObject(
                    new JProperty(key_type, RaceType(race)),
                    new JProperty(key_id, race.Id),
                    new JProperty(key_distance, race.Distance.Distance),
                    new JProperty(key_gender, RaceGender(race)),
                    new JProperty(key_date, DateFormatter.DBDate(race.Date)),
                    new JProperty(key_name, race.Name)
                );

            var startlist = StartList(race);
            // Builders are shown returning an array, and the fallback returns an empty one, so
            // even an unknown race gets a startlist key.
            if (startlist != null)
            {
                o.Add(key_startlist, startlist);
            }

            return o;
        }

        /// <summary>
        /// Picks the type string from the runtime class. A TeamRace whose distance category is
        /// neither team pursuit nor team sprint is "unknown".
        /// </summary>
        static private string RaceType(Race race)
        {
            if (race is PairsRace)
            {
                return val_typePairs;
            }
            else if (race is MassStartRace)
            {
                return val_typeMassStart;
            }
            else if (race is TeamRace)
            {
                if (race.Distance.Category == RaceDistance.DistanceCategory.TeamPursuit)
                {
                    return val_typeTeamPursuit;
                }
                else if (race.Distance.Category == RaceDistance.DistanceCategory.TeamSprint)
                {
                    return val_typeTeamSprint;
                }
                else
                {
                    return val_typeUnknown;
                }
            }
            else
            {
                return val_typeUnknown;
            }
        }

        static private string RaceGender(Race race)
        {
            // Any race type other than Ladies or Men, including mixed or other values, is written
            // as "mixed".
            switch (race.Type)
            {
                case Race.RaceType.Ladies:
                    return val_genderLadies;
                case Race.RaceType.Men:
                    return val_genderMen;
                default:
                    return val_genderMixed;
            }
        }

        /// <summary>
        /// Sends the race to the builder for its class; a race of any other class gets an empty
        /// array.
        /// </summary>
        static private JArray StartList(Race race)
        {
            if (race is PairsRace)
            {
                return JsonexPairs.ToJson((PairsRace) race);
            }
            else if (race is MassStartRace)
            {
                return JsonexMassStartList.ToJson((MassStartRace)race);
            }
            else if (race is TeamRace)
            {
                return JsonexTeamPairs.ToJson((TeamRace)race);
            }
            else
            {
                return new JArray();
            }
        }
    }
}
