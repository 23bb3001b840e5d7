/*
 * Builds a JSON array of race objects in the order the given sequence yields them.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Vitesse.Competition.Races;

namespace Vitesse.Export.Json
{
    class JsonexRaces
    {
        static public JArray ToJson(IEnumerable<Race> races)
        {
            var o = new JArray();

            foreach (var race in races)
            {
                o.Add(JsonexRace.ToJson(race));
            }

            return o;
        }
    }
}
