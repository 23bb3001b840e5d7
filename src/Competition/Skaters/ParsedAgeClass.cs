/*
 * Splits a short age class code into an optional gender and an age class, or takes both from an
 * existing skater match. Codes are upper-cased and matched against localized gender letters and
 * fixed letter lists. The gender is reduced to the localized M or L, so Male is true, false, or
 * null when unknown.
 */
using System;
using System.Linq;
using Vitesse.Data.Skaters;
using Vitesse.Options;

namespace Vitesse.Competition.Skaters
{
    struct ParsedAgeClass
    {
        public bool? Male { get; private set; }
        public string AgeClass { get; private set; }

        public ParsedAgeClass(string s)
        {
            int l = s.Length;
            s = s.ToUpper();
            // Empty input, or input longer than three characters, gives null for both.
            if (l < 1 || l > 3)
            {
                Male = null;
                AgeClass = null;
                return;
            }

            string g = null;
            string s1 = null;
            // With three characters the first is always taken as the gender, even if unrecognized,
            // which leaves Male null.
            if (l == 3)
            {
                g = s.Substring(0, 1);
                s1 = s.Substring(1);
            }
            else if(l == 2)
            {
                // With two characters the first counts as gender only if recognized; otherwise
                // both characters form the class.
                if (GenderMap(s.Substring(0, 1)) != null)
                {
                    g = s.Substring(0, 1);
                    s1 = s.Substring(1);
                }
                else s1 = s;
            }
            else
            {
                if (GenderMap(s) != null) g = s;
                else s1 = s;
            }

            g = GenderMap(g);
            if (g != null) Male = g.Equals(Language.GetInstance()["M"]);
            else Male = null;
            AgeClass = ClassMap(s1);
        }

        public ParsedAgeClass(ISkaterMatch s)
        {
            Male = s.Male;
            // The first character of the match's age class is skipped, and a remaining "?" means
            // no class.
            string ac = s.AgeClass.Substring(1);
            if (ac.Equals("?")) AgeClass = null;
            else AgeClass = ac;
        }

        static string[] LadiesMap = new string[] { "D", "K", "J", "L" };
        static string[] MensMap = new string[] { "H","M","G" };
        /// <summary>
        /// Localized letters are tried before the fixed lists; null or unknown input gives null.
        /// </summary>
        private static string GenderMap(string gender)
        {
            Language loc = Language.GetInstance();
            if (gender != null)
            {
                if (gender.Equals(loc["L"])) return loc["L"];
                if (gender.Equals(loc["M"])) return loc["M"];

                if (LadiesMap.Contains(gender)) return loc["L"];
                if (MensMap.Contains(gender)) return loc["M"];
                return null;
            }
            return null;
        }

        private static string ClassMap(string ageClass)
        {
            if (ageClass == "?") return null;
            // A P in the class becomes Y, e.g. "P2" gives "Y2", while "?" means unknown.
            if (ageClass != null) return ageClass.Replace("P", "Y");
            return null;
        }

    }
}
