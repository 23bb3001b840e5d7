/*
 * Presents one language's translations for editing. The constructor builds fixed groups of entries
 * covering general headings, race types, age categories, pairs, quartets, mass start and team
 * events. Each entry pairs a lookup key and an English term with the source's current text.
 * Entries remember their starting text so Modified can report edits. The list and its entries
 * raise PropertyChanged through the same SetField pattern, so data-bound views refresh. Entries
 * with a maximum length cut longer text down to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Vitesse.Options;

namespace Vitesse.UI.Controllers.BackingData
{
    class TranslationList: INotifyPropertyChanged
    {
        private string name;
        
        /// <summary>
        /// Copied from the source and never changed afterwards.
        /// </summary>
        public bool BuiltIn { get; private set; }

        private List<Group> groups = new List<Group>();

        public TranslationList(Translations source)
        {
            // Set through the property and so through SetField; no handlers are attached yet, so
            // no event is observed.
            Name = source.Language;
            BuiltIn = source.BuiltIn;

            // Each Entry takes a key into source, the English term, the current translation, an
            // optional hint and an optional maximum length.
            groups.Add(new Group("General", new List<Group.Entry>{
                new Group.Entry("seeds", "Seed Times", source["seeds"]),
                new Group.Entry("num", "Number", source["num"], "Skater number column heading"),
                new Group.Entry("name", "Name", source["name"], "Name column heading"),
                new Group.Entry("nat", "Nation", source["nat"], "Nation column heading"),
                new Group.Entry("age", "Age", source["age"], "Age category column heading"),
                new Group.Entry("dob", "Date of Birth", source["dob"], "Date of Birth column heading"),
                new Group.Entry("time", "Time", source["time"], "Time column heading"),
                new Group.Entry("location", "Location", source["location"], "Location column heading"),
                new Group.Entry("date", "Date", source["date"], "Date column heading"),
                new Group.Entry("comp", "Competition", source["comp"], "Competition column heading"),
                new Group.Entry("skater", "Skater", source["skater"], "Singular skater"),
                new Group.Entry("skaters", "Skaters", source["skaters"], "Plural skaters"),
                new Group.Entry("prs", "Personal Records", source["prs"], "Personal records"),
                new Group.Entry("sbs", "Season Bests", source["sbs"], "Season bests"),
                new Group.Entry("cont", "Continued", source["cont"], "Continued on next page indicator"),
                new Group.Entry("rev", "Revised", source["rev"], "Start list revised"),
                new Group.Entry("org", "Organization", source["org"], "Organization column heading"),
                }));

            groups.Add(new Group("Race Types", new List<Group.Entry>{
                new Group.Entry("men", "Men", source["men"]),
                new Group.Entry("women", "Women", source["women"]),
                new Group.Entry("mixed", "Mixed", source["mixed"]),
                }));

            // Max length 1 keeps these single-character codes; longer input is cut to its first
            // character.
            groups.Add(new Group("Age Category", new List<Group.Entry>{
                new Group.Entry("L", "L", source["L"], "Female skater (1 character)", 1),
                new Group.Entry("M", "M", source["M"], "Male skater (1 character)", 1)
                }));

            groups.Add(new Group("Pairs", new List<Group.Entry>{
                new Group.Entry("pair", "Pair", source["pair"], "Pair column heading"),
                new Group.Entry("lane", "Lane", source["lane"], "Lane column heading"),
                new Group.Entry("I", "I", source["I"], "Inner lane (1 character)", 1),
                new Group.Entry("O", "O", source["O"], "Outer lane (1 character)", 1)
                }));

            groups.Add(new Group("Quartets", new List<Group.Entry>{
                new Group.Entry("W", "W", source["W"], "First pair, inner lane (1 character)", 1),
                new Group.Entry("R", "R", source["R"], "First pair, outer lane (1 character)", 1),
                new Group.Entry("Y", "Y", source["Y"], "Second pair, inner lane (1 character)", 1),
                new Group.Entry("B", "B", source["B"], "Second pair, outer lane (1 character)", 1)
                }));

            // The abbreviation entry is capped at 3 characters; e.g. "Massa" would be stored as
            // "Mas".
            groups.Add(new Group("Mass Start", new List<Group.Entry>{
                new Group.Entry("ms", "Mass Start", source["ms"]),
                new Group.Entry("mss", "MS", source["mss"], "Mass start abbreviation (1-3 characters)", 3),
                new Group.Entry("laps", "Laps", source["laps"]),
                new Group.Entry("pos", "Position", source["pos"], "Starting position column heading"),
                new Group.Entry("helm", "Helmet", source["helm"], "Helmet number column heading"),
                }));

            groups.Add(new Group("Team Pursuit/Sprint", new List<Group.Entry>{
                new Group.Entry("tp", "Team Pursuit", source["tp"]),
                new Group.Entry("tps", "TP", source["tps"], "Team Pursuit abbreviation (1-3 characters)", 3),
                new Group.Entry("ts", "Team Sprint", source["ts"]),
                new Group.Entry("tss", "Sprint", source["tss"], "Team Sprint abbreviation (1-3 characters)", 3),
                new Group.Entry("fs", "Finishing Straight", source["fs"]),
                new Group.Entry("xs", "Crossing Straight", source["xs"]),
                new Group.Entry("white", "White", source["white"], "White armband"),
                new Group.Entry("red", "Red", source["red"], "Red armband"),
                new Group.Entry("yellow", "Yellow", source["yellow"], "Yellow armband"),
                new Group.Entry("blue", "Blue", source["blue"], "Blue armband"),
                }));
        }

        public string Name
        {
            get { return name; }
            // PropertyChanged("Name") is raised only when the value actually changes.
            set { SetField<string>(ref name, value); }
        }

        public IEnumerable<Group> Groups { get { return groups; } }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Returns true when the value changed, so a caller can raise follow-up notifications, as
        /// Entry.Translation does for Modified.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
                return true;
            }
            return false;
        }

        public class Group
        {
            private List<Entry> translations;

            public string Heading { get; private set; }

            public Group(string heading, List<Entry> translations)
            {
                Heading = heading;
                this.translations = translations;
            }

            public IEnumerable<Entry> Translations { get { return translations; } }

            public class Entry: INotifyPropertyChanged
            {
                private string translation;
                private string origTranslation;

                public string Key { get; private set; }
                public string Term { get; private set; }
                public string Description { get; private set; }
                /// <summary>
                /// 0 means no length limit.
                /// </summary>
                public int MaxLen { get; private set; }

                public Entry(string key, string term, string translation, string description = null, int maxLen = 0)
                {
                    Key = key;
                    Term = term;
                    Description = description;
                    MaxLen = maxLen;
                    // Assigned through the setter so that MaxLen truncation applies to the initial
                    // text.
                    Translation = translation;
                    origTranslation = translation;
                }

                public string Translation
                {
                    get { return translation; }
                    set
                    {
                        string newValue;
                        // e.g. with MaxLen 1, "Inner" is stored as "I".
                        if ((MaxLen != 0) && (value.Length > MaxLen))
                            newValue = value.Substring(0, MaxLen);
                        else
                            newValue = value;
                        // Modified is announced only when the stored text actually changes, so
                        // assigning the same truncated value twice notifies once.
                        if (SetField<string>(ref translation, newValue))
                            OnPropertyChanged("Modified");
                    }
                }

                /// <summary>
                /// Compared with the text given at construction, so editing and then reverting to
                /// that text makes Modified false again.
                /// </summary>
                public bool Modified { get { return !origTranslation.Equals(translation); } }

                public event PropertyChangedEventHandler PropertyChanged;
                protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
                {
                    if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
                /// <summary>
                /// Same pattern as the outer SetField, repeated because Entry raises its own
                /// PropertyChanged event.
                /// </summary>
                protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
                {
                    if (!EqualityComparer<T>.Default.Equals(field, value))
                    {
                        field = value;
                        OnPropertyChanged(propertyName);
                        return true;
                    }
                    return false;

                }
            }
        }
    }
}
