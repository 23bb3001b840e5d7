/*
 * Builds a JSON array with one participant object each, without times, since no distance is
 * passed.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Vitesse.Competition.Skaters;

namespace Vitesse.Export.Json
{
    class JsonexParticipants
    {
        static public JArray ToJson(IEnumerable<Participant> participants)
        {
            var o = new JArray();

            foreach (var p in participants)
            {
                o.Add(JsonexParticipant.ToJson(p));
            }

            return o;
        }
    }
}
