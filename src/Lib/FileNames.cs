/*
 * Builds default file names for start-list exports and makes any text usable as a file name by
 * swapping characters through a fixed replacement table. StartListDefaultFilename picks a date and
 * a suffix from the given races, then passes the result through ReplaceInvalidChars.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vitesse.Competition;
using Vitesse.Competition.Races;

namespace Vitesse.Lib {

    internal class FileNames {

        /// <summary>
        /// Each key is replaced wherever it occurs, in table order. The table covers the characters
        /// Windows disallows in file names, plus "&amp;", which becomes "+". For example, "A/B: C?"
        /// becomes "A-B C ".
        /// </summary>
        private static Dictionary<string, string> ReplacementTable = new Dictionary<string, string>() {
            { @"\",     "-" },
            { "/",      "-" },
            { ":",      "" },
            { "*",      "-" },
            { "?",      " " },
            { "&",      "+" },
            { "\"",     "'" },
            { "<",      "[" },
            { ">",      "]" },
            { "|",      "-" },
        };

        public static string ReplaceInvalidChars(string n) {
            foreach (var kvp in ReplacementTable) {
                n = n.Replace(kvp.Key, kvp.Value);
            }
            return n;
        }

        /// <summary>
        /// The races are enumerated several times, by Count, First and foreach.
        /// </summary>
        public static string StartListDefaultFilename(Competition.Competition competition, IEnumerable<Race> races) {
            int numRaces = races.Count();
            string name = null;
            if (numRaces==1) {
                Race r = races.First();
                // With one race, the race name goes into the file name as given, so a name like
                // "500m/1000m" becomes "500m-1000m" after replacement.
                name = DateFormatter.FileNameDate(r.Date) + "_StartList_" + r.Name;
            } else if (numRaces>1) {
                bool sameDay    = true;
                bool sameType   = true;
                DateTime d      = races.First().Date;
                Race.RaceType t = races.First().Type;
                foreach (var race in races) {
                    if (!race.Date.Equals(d))   { sameDay  = false; }
                    if (!race.Type.Equals(t))   { sameType = false; }
                }
                // With several races, the date is used only if every race is on that date;
                // otherwise the competition start date is used. The type suffix appears only when
                // all races share a type. For example, two races of the same type on different
                // days give the start date, then "_StartLists_", then that type's description.
                string day  = (sameDay?  DateFormatter.FileNameDate(d)   : DateFormatter.FileNameDate(competition.StartDate));
                string type = (sameType? "_" + Race.RaceTypeDescriptionsL[t] : "");
                name = day + "_StartLists" + type;
            } else {
                // No races falls back to the competition start date with no type suffix.
                name = DateFormatter.FileNameDate(competition.StartDate) + "_StartLists";
            }
            name = ReplaceInvalidChars(name);
            return name;
        }
    }
}
