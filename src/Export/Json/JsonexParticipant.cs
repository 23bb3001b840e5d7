/*
 * Converts one participant to a JSON object. Number, names, country, the male flag and the age
 * class are always written. Club, SSR id and, when a distance is given, seed time, season best and
 * personal record are added only when they are present.
 */
using Newtonsoft.Json.Linq;
using Vitesse.Competition.Skaters;
using Vitesse.Data;

namespace Vitesse.Export.Json
{
    class JsonexParticipant
    {
        private const string key_ageclass = "ageclass";
        private const string key_country = "country";
        private const string key_familyname = "familyname";
        private const string key_givenname = "givenname";
        private const string key_male = "male";
        private const string key_number = "number";
        private const string key_org = "org";
        private const string key_pr = "pr";
        private const string key_sb = "sb";
        private const string key_seedtime = "seedtime";
        private const string key_srid = "srid";
        private const string key_suffix = "suffix";

        static public JObject ToJson(Participant p, RaceDistance? distance = null)
        {
            // Without a date of birth, ageclass is "-"; otherwise it is AgeClass with its first
            // character dropped by Substring(1).
            var o = new JObject(
                    new JProperty(key_number, p.RaceNumber),
                    new JProperty(key_familyname, p.Info.FamilyName),
                    new JProperty(key_givenname, p.Info.GivenName),
                    new JProperty(key_country, p.Info.Country),
                    new JProperty(key_male, p.Male),
                    new JProperty(key_ageclass, (p.Info.DateOfBirth is not null) ? p.AgeClass.Substring(1) : "-")
                );

            // The org key comes from Club and is left out when Club is blank or whitespace.
            if (!string.IsNullOrWhiteSpace(p.Info.Club))
            {
                o.Add(new JProperty(key_org, p.Info.Club));
            }

            // srid is written only for skaters not flagged as new.
            if (!p.IsNewSkater)
            {
                o.Add(new JProperty(key_srid, p.Id));
            }

            // For each time kind, the key is written only when Time.IsSet, and its value is the
            // TimeStr text.
            if (distance != null)
            {
                if (p.SeedTimes[(RaceDistance)distance].Time.IsSet)
                {
                    o.Add(new JProperty(key_seedtime, p.SeedTimes[(RaceDistance)distance].Time.TimeStr));
                }

                if (p.SBs[(RaceDistance)distance].Time.IsSet)
                {
                    o.Add(new JProperty(key_sb, p.SBs[(RaceDistance)distance].Time.TimeStr));
                }

                if (p.PRs[(RaceDistance)distance].Time.IsSet)
                {
                    o.Add(new JProperty(key_pr, p.PRs[(RaceDistance)distance].Time.TimeStr));
                }
            }

            return o;
        }
    }
}
