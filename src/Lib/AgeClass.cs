/*
 * Maps a skater's birth date and sex to an age-class label: a prefix from Language followed by a
 * class code such as N2. A single shared instance holds a rule table that depends on the chosen
 * RulesType. Racing age is counted in seasons, where a season is named by the year in which it
 * starts in July. Rules are kept in ascending order of maximum age, and the first rule whose
 * maximum is at least the age gives the label. Changing Rules rebuilds the table, saves the choice
 * to Preferences and raises PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Vitesse.Options;

namespace Vitesse.Lib
{
    /// <summary>
    /// This is a Singleton class
    /// </summary>
    class AgeClass : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Assigns the value and raises PropertyChanged only when it differs by the default
        /// equality comparer, and returns whether it changed. The caller's member name is filled in
        /// automatically.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value)) { field = value; OnPropertyChanged(propertyName); return true; }
            return false;
        }

        public enum RulesType
        {
            [System.ComponentModel.Description("Default")]
            Default,
            [System.ComponentModel.Description("Masters")]
            Masters
        }
        /// <summary>
        /// Keyed by the highest racing age of each class. SortedList keeps the keys in ascending
        /// order, which the first-match loop in ClassString relies on.
        /// </summary>
        SortedList<byte, AgeClassRule> rules;
        RulesType rulesType;
        /// <summary>
        /// Highest racing age still counted as junior; RulesInit sets it to 18 for both rule sets.
        /// </summary>
        int JuniorMaxRacingAge = 0;
        

        /// <summary>
        /// Returned by RacingAge for a missing birth date. A computed age of 0 cannot be told apart
        /// from it, so it is treated as unknown as well.
        /// </summary>
        public const int AgeUnknown = 0;

        private static AgeClass instance = null;

        /// <summary>
        /// Starts on the rules rt, and the Rules setter stores that choice back into Preferences.
        /// </summary>
        private AgeClass(RulesType rt)
        {
            rules = new SortedList<byte, AgeClassRule>();
            Rules = rt;
        }

        /// <summary>
        /// The instance is created on first use with the default age class from Preferences, and
        /// later calls return the same instance.
        /// </summary>
        public static AgeClass GetInstance()
        {
            if (instance == null)
            {
                instance = new AgeClass(Preferences.GetInstance().DefaultAgeClass);
            }
            return instance;
        }

        /// <summary>
        /// Display names for the rule types, taken from their Description attributes.
        /// </summary>
        public static EnumDescriptions<RulesType> RulesTypeDescriptions = new EnumDescriptions<RulesType>();
        

        public RulesType Rules
        {
            get
            {
                return rulesType;
            }
            set
            {
                // The Count check matters on first use. rulesType starts as Default, so a
                // constructor call with Default would otherwise skip building the table and leave
                // it empty. Setting the current type again on a filled table does nothing.
                if (rules.Count == 0 || rulesType != value)
                {
                    rulesType = value;
                    rules.Clear();
                    RulesInit(rulesType);
                    Preferences.GetInstance().DefaultAgeClass = rulesType;
                    OnPropertyChanged("Rules");
                }
            }
        }

        /// <summary>
        /// SortedList.Add throws on a key that is already present, so each maximum age may appear
        /// only once per table.
        /// </summary>
        private void RuleAdd(byte seasonAge, string ageString)
        {
            rules.Add(
                seasonAge,
                new AgeClassRule(seasonAge, ageString)
            );
        }

        /// <summary>
        /// The caller clears the table first. Both rule sets share the classes from 40 upward and
        /// the junior classes. Masters adds 35 up to 38 and 30 up to 33, with SA up to 28; Default
        /// uses SB up to 38 and SA up to 29. The 255 entry catches ages above 98.
        /// </summary>
        private void RulesInit(RulesType rulesType)
        {
            RuleAdd(255, "00");
            RuleAdd(98, "95");
            RuleAdd(93, "90");
            RuleAdd(88, "85");
            RuleAdd(83, "80");
            RuleAdd(78, "75");
            RuleAdd(73, "70");
            RuleAdd(68, "65");
            RuleAdd(63, "60");
            RuleAdd(58, "55");
            RuleAdd(53, "50");
            RuleAdd(48, "45");
            RuleAdd(43, "40");
            if (rulesType == RulesType.Masters)
            {
                RuleAdd(38, "35");
                RuleAdd(33, "30");
                RuleAdd(28, "SA");
            }
            else
            {
                RuleAdd(38, "SB");
                RuleAdd(29, "SA");
            }
            RuleAdd(22, "N4");
            RuleAdd(21, "N3");
            RuleAdd(20, "N2");
            RuleAdd(19, "N1");
            RuleAdd(18, "A2");
            RuleAdd(17, "A1");
            RuleAdd(16, "B2");
            RuleAdd(15, "B1");
            RuleAdd(14, "C2");
            RuleAdd(13, "C1");
            RuleAdd(12, "YA");
            RuleAdd(11, "YB");
            RuleAdd(10, "YC");
            RuleAdd(9, "YD");
            RuleAdd(8, "YE");
            RuleAdd(7, "YF");

            JuniorMaxRacingAge = 18;
        }

        

        

        /// <summary>
        /// A racing age of 25 passes N4 at 22 and stops at SA under both rule sets, at key 29 under
        /// Default and key 28 under Masters. Age 35 gives SB under Default but 35 under Masters.
        /// Any age up to 7 gets YF, and an age above 255 gets ?.
        /// </summary>
        public string ClassString(DateTime? birthDate, bool isMale, UInt16 seasonStart)
        {
            Language strings = Language.GetInstance();

            int age = RacingAge(birthDate, seasonStart);
            string s = isMale ? strings["M"] : strings["L"];

            if (age == AgeUnknown)
            {
                return s + "?";
            }

            foreach (var r in rules)
            {
                if (age <= r.Value.SeasonAge)
                {
                    return s + r.Value.AgeString;
                }
            }
            return s + "?";
        }

        public string ClassString(DateTime? birthDate, bool isMale, DateTime compDate)
        {
            // The season is derived from the competition date through DateFormatter.SeasonStart.
            return ClassString(birthDate, isMale, DateFormatter.SeasonStart(compDate));
        }

        public string ClassString(DateTime? birthDate, bool isMale)
        {
            return ClassString(birthDate, isMale, DateTime.Now);
        }

        /// <summary>
        /// A skater is junior when the racing age is known and at most JuniorMaxRacingAge. An
        /// unknown age is never junior.
        /// </summary>
        public bool IsJunior(DateTime? birthDate, UInt16 seasonStart)
        {
            int age = RacingAge(birthDate, seasonStart);
            if (age != AgeUnknown && age <= JuniorMaxRacingAge)
            {
                return true;
            }
            return false;
        }

        public bool IsJunior(DateTime? birthDate, DateTime compDate)
        {
            return IsJunior(birthDate, DateFormatter.SeasonStart(compDate));
        }

        public bool IsJunior(DateTime? birthDate)
        {
            return IsJunior(birthDate, DateTime.Now);
        }

        /// <summary>
        /// Racing age is the season start year minus the birth season, where a birth from July
        /// onwards counts toward the next season. Born March 2005 with season 2023 gives 2023 -
        /// 2005 = 18 (A2, still junior); born September 2005 gives 2023 - 2006 = 17 (A1).
        /// </summary>
        public static int RacingAge(DateTime? birthDate, UInt16 seasonStart)
        {
            if (birthDate == null)
            {
                return AgeClass.AgeUnknown; // Age unknown
            }
            UInt16 birthSeason = (UInt16)((DateTime)birthDate).Year;
            if (((DateTime)birthDate).Month >= 7)
            {
                ++birthSeason;
            }
            return seasonStart - birthSeason;
        }

        public static int RacingAge(DateTime? birthDate, DateTime compDate)
        {
            return RacingAge(birthDate, DateFormatter.SeasonStart(compDate));
        }
    }
}
