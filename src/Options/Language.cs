/*
 * Keeps one shared set of translation tables for printed terms. The set starts from six built-in
 * tables and is overlaid with terms stored as JSON in the Languages application setting. The
 * single instance is built on the first GetInstance call: it copies each built-in table, merges
 * stored JSON into those copies or adds new languages, then makes current the language named in
 * the CurrentLanguage setting, falling back to English. Terms are read through the string indexer,
 * which tries the current table and then the built-in English table. ToJson and SaveTranslations
 * write out only tables that are user-added or differ from their built-in table.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Vitesse.Competition.Races;
using Vitesse.Json;
using Vitesse.Properties;

namespace Vitesse.Options {

    internal class Language {

        /// <summary>
        /// Holds the single instance; it is null until the first GetInstance call.
        /// </summary>
        private static Language instance = null;

        /// <summary>
        /// The first call runs the constructor, which reads the Languages and CurrentLanguage
        /// settings. Every later call returns that same object, so settings changed afterwards are
        /// only picked up through LoadTranslations or the Current setter.
        /// </summary>
        public static Language GetInstance() {
            if (instance == null) {
                instance = new Language();
            }
            return instance;
        }

        /// <summary>
        /// Keys for terms looked up through the string indexer. The values are also the property
        /// names written under "terms" in the stored JSON. Changing a value leaves previously saved
        /// terms under the old key, where lookups no longer find them.
        /// </summary>
        public const string Key_Men                 = "men";
        public const string Key_Ladies              = "women";
        public const string Key_Mixed               = "mixed";
        public const string Key_MassStart           = "ms";
        public const string Key_MassStartShort      = "mss";
        public const string Key_TeamPursuit         = "tp";
        public const string Key_TeamPursuitShort    = "tps";
        public const string Key_TeamSprint          = "ts";
        public const string Key_TeamSprintShort     = "tss";
        public const string Key_Laps                = "laps";
        public const string Key_Pair                = "pair";
        public const string Key_Lane                = "lane";
        public const string Key_I                   = "I";
        public const string Key_O                   = "O";
        public const string Key_W                   = "W";
        public const string Key_R                   = "R";
        public const string Key_Y                   = "Y";
        public const string Key_B                   = "B";
        public const string Key_Number              = "num";
        public const string Key_Name                = "name";
        public const string Key_Nation              = "nat";
        public const string Key_Age                 = "age";
        public const string Key_Position            = "pos";
        public const string Key_Helmet              = "helm";
        public const string Key_Finishing           = "fs";
        public const string Key_Crossing            = "xs";
        public const string Key_White               = "white";
        public const string Key_Red                 = "red";
        public const string Key_Yellow              = "yellow";
        public const string Key_Blue                = "blue";
        public const string Key_Skater              = "skater";
        public const string Key_Skaters             = "skaters";
        public const string Key_SeedTimes           = "seeds";
        public const string Key_PRs                 = "prs";
        public const string Key_SBs                 = "sbs";
        public const string Key_Time                = "time";
        public const string Key_Location            = "location";
        public const string Key_Date                = "date";
        public const string Key_Competition         = "comp";
        public const string Key_Continued           = "cont";
        public const string Key_Revised             = "rev";
        public const string Key_Org                 = "org";
        public const string Key_DoB                 = "dob";
        public const string Key_L                   = "L";
        public const string Key_M                   = "M";

        /// <summary>
        /// Names of the built-in languages. Each must equal the Language given to the matching
        /// Default table below. ToJson looks up defaults by a table's Language, and stored JSON is
        /// matched back to a table by that same name.
        /// </summary>
        private const string LangKey_English   ="English";
        private const string LangKey_French    ="Français";
        private const string LangKey_Norwegian ="Norsk";
        private const string LangKey_Polish    ="Polski";
        private const string LangKey_Russian   ="Русский";
        private const string LangKey_Swedish   ="Svenska";

        /// <summary>
        /// The table the indexer reads first. It is set in the constructor and by the Current
        /// setter, and switched to English when the current language is deleted.
        /// </summary>
        private Translations current;
        /// <summary>
        /// Live tables keyed by language name. Built-in entries are copies of the static Default
        /// tables, so edits and loaded terms never change the originals used for comparison and for
        /// the English fallback.
        /// </summary>
        private Dictionary<string, Translations> translations = new Dictionary<string, Translations>();
        /// <summary>
        /// The untouched built-in tables, keyed like translations. DeleteTranslations refuses to
        /// remove any name found here. ToJson compares each built-in live table with its entry here
        /// to decide whether that table needs saving.
        /// </summary>
        private Dictionary<string, Translations> defaults     = new Dictionary<string, Translations>() { { LangKey_English,   DefaultEnglish   }, { LangKey_French,    DefaultFrench    }, { LangKey_Norwegian, DefaultNorwegian }, { LangKey_Polish,    DefaultPolish    }, { LangKey_Russian,   DefaultRussian   }, { LangKey_Swedish,   DefaultSwedish   }, };

        private Language()
        {
            // The copies are added before LoadTranslations runs, so stored JSON for a built-in
            // name merges into its copy rather than creating a second table with that name.
            translations.Add(LangKey_English,   new Translations(DefaultEnglish));
            translations.Add(LangKey_French,    new Translations(DefaultFrench));
            translations.Add(LangKey_Polish,    new Translations(DefaultPolish));
            translations.Add(LangKey_Norwegian, new Translations(DefaultNorwegian));
            translations.Add(LangKey_Russian,   new Translations(DefaultRussian));
            translations.Add(LangKey_Swedish,   new Translations(DefaultSwedish));

            // Stored terms are overlaid here. Bad JSON in the setting is swallowed inside
            // LoadTranslations, which leaves the built-in copies unchanged.
            LoadTranslations();

            string lang = Settings.Default.CurrentLanguage;
            // A saved name with no matching table throws KeyNotFoundException, and a null setting
            // throws ArgumentNullException; both fall back to English. The fallback choice is not
            // written back to the CurrentLanguage setting.
            try {
                current = translations[lang];
            } catch {
                current = translations[LangKey_English];
            }
        }

        public IEnumerable<string> Languages {
            // Returns the dictionary's live key collection, so it reflects later additions and
            // deletions. Changing the tables while a caller is enumerating it makes that
            // enumeration throw.
            get { return translations.Keys; }
        }

        /// <summary>
        /// Read from the table's own Language rather than from the dictionary key. Every table this
        /// class adds is keyed by its own Language, so the two agree.
        /// </summary>
        public string Current {
            get {
                return current.Language;
            }
            // A successful switch is stored in the CurrentLanguage setting and saved at once. An
            // unknown name throws on the first line of the try before anything is assigned, so the
            // current table and the setting both stay as they were.
            set {
                try {
                    current = translations[value];
                    Settings.Default.CurrentLanguage = value;
                    Settings.Default.Save();
                } catch {
                    ;
                }
            }
        }

        /// <summary>
        /// Returns the live table itself, so edits made through it take effect at once and are
        /// written by the next SaveTranslations. An unknown name throws KeyNotFoundException.
        /// </summary>
        public Translations Translations(string language) {
            return translations[language];
        }

        /// <summary>
        /// Adds a table, or replaces the one with the same Language, including a built-in copy. If
        /// the replaced table was current, current still refers to the old object until Current is
        /// set again.
        /// </summary>
        public void AddTranslations(Translations t) {
            translations[t.Language] = t;
        }

        /// <summary>
        /// Removes only user-added tables; names present in defaults are left in place. An unknown
        /// name throws inside the try and is ignored.
        /// </summary>
        public void DeleteTranslations(string language) {
            try {
                Translations t = translations[language];
                if (!defaults.ContainsKey(language)) {
                    translations.Remove(language);
                    // Switching through the Current setter also stores English in the
                    // CurrentLanguage setting and saves it.
                    if (current==t) { Current = LangKey_English; }
                }
            } catch {
                ;
            }
        }

        /// <summary>
        /// Returns the shared static built-in table, not a copy. A change made to it also changes
        /// what ToJson compares against and, for English, the indexer's fallback. An unknown name
        /// throws KeyNotFoundException.
        /// </summary>
        public Translations DefaultTranslations(string language) {
            return defaults[language];
        }

        /// <summary>
        /// Looks up a term in two steps. It first reads the current table, whose indexer already
        /// turns a missing key into an empty string, then the built-in English table when that
        /// result is null or empty. For example, a user-added language without a "lane" term yields
        /// "Lane". A key missing from both tables yields an empty string. An empty term stored on
        /// purpose in the current language is also replaced by the English text.
        /// </summary>
        public string this [string key] {
            get {
                string term = "";
                try {
                    term = current[key];
                } catch {
                    ;
                }
                // The fallback reads the static English table, not the live English copy, so edits
                // to English terms do not affect the fallback.
                if (String.IsNullOrEmpty(term)) {
                    try {
                        term = DefaultEnglish[key];
                    } catch {
                        ;
                    }
                }
                return term;
            }
        }

        /// <summary>
        /// Maps a race category to the term for men, women or mixed, each with the usual English
        /// fallback.
        /// </summary>
        public string this[Race.RaceType rt] {
            get {
                switch(rt) {
                case Race.RaceType.Ladies   : return this[Key_Ladies];
                case Race.RaceType.Men      : return this[Key_Men];
                case Race.RaceType.Mixed    : return this[Key_Mixed];
                // Any other RaceType gives an empty string and is not looked up at all.
                default                     : return "";
                }
            }
        }

        /// <summary>
        /// Serialises tables into the Languages setting as a JSON string. This method does not call
        /// Settings.Default.Save itself, unlike the Current setter.
        /// </summary>
        public void SaveTranslations() {
            StringBuilder settingsBuilder = new StringBuilder();
            using (JsonWriter writer = new JsonTextWriter(new StringWriter(settingsBuilder))) {
                // nonDefaultOnly keeps untouched built-in tables out of the setting. Those tables
                // are then rebuilt from the Default tables on the next start, so later changes to
                // the built-in texts still apply to them.
                ToJson(nonDefaultOnly: true).WriteTo(writer);
            }
            Settings.Default.Languages = settingsBuilder.ToString();
        }

        /// <summary>
        /// Can also be called after construction. Stored terms then overwrite matching keys in
        /// existing tables and unknown languages are added. Terms absent from the JSON are kept,
        /// and tables are never removed.
        /// </summary>
        public void LoadTranslations() {
            if (!String.IsNullOrWhiteSpace(Settings.Default.Languages)) {
                StringReader reader = new StringReader(Settings.Default.Languages);
                try { 
                    // A setting that does not parse as a JSON object fails the parse or the cast
                    // and is ignored as a whole.
                    JObject langSettings = (JObject)JObject.ReadFrom(new JsonTextReader(reader));
                    FromJson(langSettings);
                } catch {
                    ;
                }
            }
        }

        /// <summary>
        /// Shape of the stored JSON: {"languages":[{"lang":name,"terms":{key:text,...}},...]}.
        /// </summary>
        public const string KeyJson_languages = "languages";
        public const string KeyJson_lang      = "lang";
        public const string KeyJson_terms     = "terms";

        /// <summary>
        /// With nonDefaultOnly false, every table is written. Otherwise a table is written if it is
        /// user-added or if any of its terms differ from its built-in table. The whole table is
        /// then written, not only the changed terms.
        /// </summary>
        public JObject ToJson(bool nonDefaultOnly=true) {
            JObject o = new JObject();
            JArray langs = new JArray();
            foreach (var t in translations.Values) {
                // Short-circuit order matters here: defaults is only indexed when the table is
                // built-in, so a user-added name missing from defaults never reaches that lookup.
                // Equals checks the table's own keys against the built-in table. For example, a
                // French copy with "Temp" edited to "Temps" fails the check and is written out.
                if (!nonDefaultOnly || !t.BuiltIn || !(t.Equals(defaults[t.Language]))) {
                    langs.Add(LanguageToJson(t));
                }
            }
            o.Add(new JProperty(KeyJson_languages, langs));
            return o;
        }

        /// <summary>
        /// Writes one table as an object holding its name and a "terms" object with every key and
        /// its text, in the dictionary's enumeration order.
        /// </summary>
        private JObject LanguageToJson(Translations language) {
            JObject o = new JObject();
            o.Add(new JProperty(KeyJson_lang, language.Language));
            JObject t = new JObject();
            foreach (var e in language.Translation) {
                t.Add(new JProperty(e.Key, e.Value));
            }
            o.Add(new JProperty(KeyJson_terms, t));
            return o;
        }

        /// <summary>
        /// Reads the "languages" array and merges each entry in turn. LanguageFromJson catches its
        /// own errors, so one bad entry is skipped while the others still load. The catch here
        /// covers failures in reading the array itself.
        /// </summary>
        public void FromJson(JObject o) {
            try {
                var langs = JsonParser.GetArray(o, KeyJson_languages);
                foreach (var lang in langs) {
                    LanguageFromJson(lang);
                }
            } catch {
                ;
            }
        }

        /// <summary>
        /// Merges one entry. Terms for a name already present are written into that live table in
        /// place. A new name gets a fresh table, not flagged BuiltIn, which is registered only
        /// after all its terms are set.
        /// </summary>
        private void LanguageFromJson(JToken o) {
            try {
                string language = JsonParser.GetString(o, KeyJson_lang);
                var terms       = JsonParser.GetObject(o, KeyJson_terms);
                Translations t;
                bool newTerms = false;
                // A name missing from the dictionary throws KeyNotFoundException, and that is how
                // a new language is detected here.
                try {
                    t = translations[language];
                } catch {
                    t = new Translations(language);
                    newTerms = true;
                }
                // Each value is cast to string, and a value that cannot be converted ends this
                // entry through the outer catch. For an existing language, terms set before the
                // failure remain. A new language is then not added at all.
                foreach (var term in terms) {
                    t[term.Key] = (String)term.Value;
                }
                if (newTerms) { translations.Add(language, t); }
            } catch {
                ;
            }
        }

        /// <summary>
        /// Built-in English table, flagged BuiltIn. Besides being a selectable language, it is the
        /// indexer's fallback for every language. It holds an entry for each Key_ constant, so a
        /// newly added key needs an English text here to have any fallback.
        /// </summary>
        private static Translations DefaultEnglish = new Translations("English", new Dictionary<string, string>() {
                                                            { Key_Men,              "Men" },
                                                            { Key_Ladies,           "Women" },
                                                            { Key_Mixed,            "Mixed" },
                                                            { Key_MassStart,        "Mass Start" },
                                                            { Key_TeamPursuit,      "Team Pursuit" },
                                                            { Key_TeamSprint,       "Team Sprint" },
                                                            { Key_MassStartShort,   "MS" },
                                                            { Key_TeamPursuitShort, "TP" },
                                                            { Key_TeamSprintShort,  "TS" },
                                                            { Key_Laps,             "Laps" },
                                                            { Key_Pair,             "Pair" },
                                                            { Key_Lane,             "Lane" },
                                                            { Key_Number,           "#" },
                                                            { Key_Name,             "Name" },
                                                            { Key_Nation,           "Nation" },
                                                            { Key_Age,              "Age" },
                                                            { Key_Position,         "Position" },
                                                            { Key_Helmet,           "Helmet" },
                                                            { Key_I,                "I" },
                                                            { Key_O,                "O" },
                                                            { Key_W,                "W" },
                                                            { Key_R,                "R" },
                                                            { Key_Y,                "Y" },
                                                            { Key_B,                "B" },
                                                            { Key_Finishing,        "Finishing Straight" },
                                                            { Key_Crossing,         "Crossing Straight" },
                                                            { Key_DoB,              "Date of Birth" },
                                                            { Key_L,                "L" },
                                                            { Key_M,                "M" },
                                                            { Key_Skater,           "Skater" },
                                                            { Key_Skaters,          "Skaters" },
                                                            { Key_SeedTimes,        "Seed Times" },
                                                            { Key_PRs,              "Personal Records" },
                                                            { Key_SBs,              "Season Bests" },
                                                            { Key_Time,             "Time" },
                                                            { Key_Location,         "Location" },
                                                            { Key_Date,             "Date" },
                                                            { Key_Competition,      "Competition" },
                                                            { Key_Continued,        "continued" },
                                                            { Key_White,            "White" },
                                                            { Key_Red,              "Red" },
                                                            { Key_Yellow,           "Yellow" },
                                                            { Key_Blue,             "Blue" },
                                                            { Key_Revised,          "Revised" },
                                                            { Key_Org,              "Organization" }
                                                          }, true);

        /// <summary>
        /// Built-in French table. Its Language must stay "Français" to match LangKey_French. Its
        /// live copy is written to the setting only once one of its terms differs from the texts
        /// here.
        /// </summary>
        private static Translations DefaultFrench = new Translations("Français", new Dictionary<string, string>() {
                                                            { Key_Men,              "Hommes" },
                                                            { Key_Ladies,           "Femmes" },
                                                            { Key_Mixed,            "Mixte" },
                                                            { Key_MassStart,        "Mass Start" },
                                                            { Key_TeamPursuit,      "Équipes Poursuite" },
                                                            { Key_TeamSprint,       "Équipes Sprint" },
                                                            { Key_MassStartShort,   "MS" },
                                                            { Key_TeamPursuitShort, "ÉP" },
                                                            { Key_TeamSprintShort,  "ÉS" },
                                                            { Key_Laps,             "Tours" },
                                                            { Key_Pair,             "Paire" },
                                                            { Key_Lane,             "Voie" },
                                                            { Key_Number,           "#" },
                                                            { Key_Name,             "Nom" },
                                                            { Key_Nation,           "Nation" },
                                                            { Key_Age,              "Âge" },
                                                            { Key_Position,         "Position" },
                                                            { Key_Helmet,           "Casque" },
                                                            { Key_I,                "I" },
                                                            { Key_O,                "E" },
                                                            { Key_W,                "I" },
                                                            { Key_R,                "E" },
                                                            { Key_Y,                "I" },
                                                            { Key_B,                "E" },
                                                            { Key_Finishing,        "Côté Finition" },
                                                            { Key_Crossing,         "Côté Traversant" },
                                                            { Key_DoB,              "Date de Naissance" },
                                                            { Key_L,                "F" },
                                                            { Key_M,                "H" },
                                                            { Key_Skater,           "Patineur" },
                                                            { Key_Skaters,          "Patineurs" },
                                                            { Key_SeedTimes,        "Temps de Qualification" },
                                                            { Key_PRs,              "PRs" },
                                                            { Key_SBs,              "SBs" },
                                                            { Key_Time,             "Temp" },
                                                            { Key_Location,         "Lieu" },
                                                            { Key_Date,             "Date" },
                                                            { Key_Competition,      "Compétition" },
                                                            { Key_Continued,        "continue" },
                                                            { Key_White,            "Blanc" },
                                                            { Key_Red,              "Rouge" },
                                                            { Key_Yellow,           "Jaune" },
                                                            { Key_Blue,             "Bleu" },
                                                            { Key_Revised,          "Révisé" },
                                                            { Key_Org,              "Organisation" }
                                                          }, true);

        /// <summary>
        /// Built-in Norwegian table. A text changed here reaches a user who already has a saved
        /// Norwegian entry only if that entry lacks the key, because stored terms overwrite the
        /// copy's terms when loading. Keys new to this table are kept, since the stored entry never
        /// removes terms.
        /// </summary>
        private static Translations DefaultNorwegian = new Translations("Norsk", new Dictionary<string, string>() {
                                                            { Key_Men,              "Menn" },
                                                            { Key_Ladies,           "Kvinner" },
                                                            { Key_Mixed,            "Mix" },
                                                            { Key_MassStart,        "Fellesstart" },
                                                            { Key_TeamPursuit,      "Lagtempo" },
                                                            { Key_TeamSprint,       "Lagsprint" },
                                                            { Key_MassStartShort,   "FS" },
                                                            { Key_TeamPursuitShort, "LT" },
                                                            { Key_TeamSprintShort,  "LS" },
                                                            { Key_Laps,             "Runder" },
                                                            { Key_Pair,             "Par" },
                                                            { Key_Lane,             "Bane" },
                                                            { Key_Number,           "Startnr" },
                                                            { Key_Name,             "Navn" },
                                                            { Key_Nation,           "Nat" },
                                                            { Key_Age,              "Klasse" },
                                                            { Key_Position,         "Pos" },
                                                            { Key_Helmet,           "Hjelm" },
                                                            { Key_I,                "I" },
                                                            { Key_O,                "Y" },
                                                            { Key_W,                "H" },
                                                            { Key_R,                "R" },
                                                            { Key_Y,                "G" },
                                                            { Key_B,                "B" },
                                                            { Key_Finishing,        "Oppløpssiden" },
                                                            { Key_Crossing,         "Vekslingssiden" },
                                                            { Key_DoB,              "Fødselsdato" },
                                                            { Key_L,                "K" },
                                                            { Key_M,                "M" },
                                                            { Key_Skater,           "Løper" },
                                                            { Key_Skaters,          "Løpere" },
                                                            { Key_SeedTimes,        "Kvalifiseringstider" },
                                                            { Key_PRs,              "PRs" },
                                                            { Key_SBs,              "SBs" },
                                                            { Key_Time,             "Tid" },
                                                            { Key_Location,         "Sted" },
                                                            { Key_Date,             "Dato" },
                                                            { Key_Competition,      "Konkurranse" },
                                                            { Key_Continued,        "fortsetter" },
                                                            { Key_White,            "Hvit" },
                                                            { Key_Red,              "Rød" },
                                                            { Key_Yellow,           "Gul" },
                                                            { Key_Blue,             "Blå" },
                                                            { Key_Revised,          "Revidert" },
                                                            { Key_Org,              "Organisasjon" }
                                                          }, true);

        /// <summary>
        /// Built-in Polish table. The constructor copies it into translations, and the indexer
        /// reads that copy. This object itself is read only by ToJson's comparison and by
        /// DefaultTranslations.
        /// </summary>
        private static Translations DefaultPolish = new Translations("Polski", new Dictionary<string, string>() {
                                                            { Key_Men,              "Mężczyźni" },
                                                            { Key_Ladies,           "Kobiety" },
                                                            { Key_Mixed,            "Mieszany" },
                                                            { Key_MassStart,        "Bieg Masowy" },
                                                            { Key_TeamPursuit,      "Bieg Drużynowy" },
                                                            { Key_TeamSprint,       "Sprint Drużynowy" },
                                                            { Key_MassStartShort,   "MS" },
                                                            { Key_TeamPursuitShort, "TP" },
                                                            { Key_TeamSprintShort,  "TS" },
                                                            { Key_Laps,             "Okrążeń" },
                                                            { Key_Pair,             "Para" },
                                                            { Key_Lane,             "Tor" },
                                                            { Key_Number,           "Nr" },
                                                            { Key_Name,             "Nazwisko" },
                                                            { Key_Nation,           "Naród" },
                                                            { Key_Age,              "Klasa" },
                                                            { Key_Position,         "Pozycja" },
                                                            { Key_Helmet,           "Kask" },
                                                            { Key_I,                "W" },
                                                            { Key_O,                "Z" },
                                                            { Key_W,                "W" },
                                                            { Key_R,                "Z" },
                                                            { Key_Y,                "W" },
                                                            { Key_B,                "Z" },
                                                            { Key_Finishing,        "Prostej Finiszowej" },
                                                            { Key_Crossing,         "Prostej Krzyżówkowej" },
                                                            { Key_DoB,              "Data Urodzenia" },
                                                            { Key_L,                "K" },
                                                            { Key_M,                "M" },
                                                            { Key_Skater,           "Łyżwiarza" },
                                                            { Key_Skaters,          "Łyżwiarze" },
                                                            { Key_SeedTimes,        "Czasy Kwalifikacyjne" },
                                                            { Key_PRs,              "PRs" },
                                                            { Key_SBs,              "SBs" },
                                                            { Key_Time,             "Czas" },
                                                            { Key_Location,         "Miejsce" },
                                                            { Key_Date,             "Data" },
                                                            { Key_Competition,      "Zawody" },
                                                            { Key_Continued,        "ciąg dalszy" },
                                                            { Key_White,            "B" },
                                                            { Key_Red,              "C" },
                                                            { Key_Yellow,           "Ż" },
                                                            { Key_Blue,             "N" },
                                                            { Key_Revised,          "Zmieniony" },
                                                            { Key_Org,              "Organizacja" }
                                                          }, true);

        /// <summary>
        /// Built-in Russian table. Stored entries are matched to it by exact string, so a saved
        /// entry must carry the same Cyrillic name to merge into it instead of becoming a separate
        /// user-added language.
        /// </summary>
        private static Translations DefaultRussian = new Translations("Русский", new Dictionary<string, string>() {
                                                            { Key_Men,              "Мужчины" },
                                                            { Key_Ladies,           "Женщины" },
                                                            { Key_Mixed,            "Смешанный" },
                                                            { Key_MassStart,        "Масстарт" },
                                                            { Key_TeamPursuit,      "Командный Забег" },
                                                            { Key_TeamSprint,       "Командный Забег - Спринт" },
                                                            { Key_MassStartShort,   "МС" },
                                                            { Key_TeamPursuitShort, "КЗ" },
                                                            { Key_TeamSprintShort,  "КЗС" },
                                                            { Key_Laps,             "Кругов" },
                                                            { Key_Pair,             "Забег" },
                                                            { Key_Lane,             "Дор." },
                                                            { Key_Number,           "Ст.нр." },
                                                            { Key_Name,             "Имя" },
                                                            { Key_Nation,           "Нация" },
                                                            { Key_Age,              "Воз.кат." },
                                                            { Key_Position,         "Ст.поз." },
                                                            { Key_Helmet,           "Шлем" },
                                                            { Key_I,                "i" },
                                                            { Key_O,                "O" },
                                                            { Key_W,                "i" },
                                                            { Key_R,                "O" },
                                                            { Key_Y,                "i" },
                                                            { Key_B,                "O" },
                                                            { Key_Finishing,        "Отделочная Сторона" },
                                                            { Key_Crossing,         "Сторона Пересечения" },
                                                            { Key_DoB,              "Дата Рождения" },
                                                            { Key_L,                "Ж" },
                                                            { Key_M,                "М" },
                                                            { Key_Skater,           "Конькобежец" },
                                                            { Key_Skaters,          "Конькобежцы" },
                                                            { Key_SeedTimes,        "Квалификационное Время" },
                                                            { Key_PRs,              "Личные Рекорды" },
                                                            { Key_SBs,              "Лучшие Сезоны" },
                                                            { Key_Time,             "Время" },
                                                            { Key_Location,         "Место Расположения" },
                                                            { Key_Date,             "Дата" },
                                                            { Key_Competition,      "Соревнование" },
                                                            { Key_Continued,        "продолжение" },
                                                            { Key_White,            "Б" },
                                                            { Key_Red,              "К" },
                                                            { Key_Yellow,           "Ж" },
                                                            { Key_Blue,             "С" },
                                                            { Key_Revised,          "Пересмотренный" },
                                                            { Key_Org,              "Организация" }
                                                          }, true);

        /// <summary>
        /// Built-in Swedish table. Key_Skater and Key_Skaters share one text here. Lookups go by
        /// key, so identical texts under different keys do not interfere.
        /// </summary>
        private static Translations DefaultSwedish = new Translations("Svenska", new Dictionary<string, string>() {
                                                            { Key_Men,              "Herrar" },
                                                            { Key_Ladies,           "Damer" },
                                                            { Key_Mixed,            "Blandad" },
                                                            { Key_MassStart,        "Masstart" },
                                                            { Key_TeamPursuit,      "Lagtempo" },
                                                            { Key_TeamSprint,       "Team Sprint" },
                                                            { Key_MassStartShort,   "MS" },
                                                            { Key_TeamPursuitShort, "TP" },
                                                            { Key_TeamSprintShort,  "TS" },
                                                            { Key_Laps,             "Varv" },
                                                            { Key_Pair,             "Par" },
                                                            { Key_Lane,             "Bana" },
                                                            { Key_Number,           "St.nr" },
                                                            { Key_Name,             "Namn" },
                                                            { Key_Nation,           "Nat" },
                                                            { Key_Age,              "Klass" },
                                                            { Key_Position,         "Position" },
                                                            { Key_Helmet,           "Hjälm" },
                                                            { Key_I,                "I" },
                                                            { Key_O,                "Y" },
                                                            { Key_W,                "V" },
                                                            { Key_R,                "R" },
                                                            { Key_Y,                "G" },
                                                            { Key_B,                "B" },
                                                            { Key_Finishing,        "Avslutande Sida" },
                                                            { Key_Crossing,         "Korsande Sida" },
                                                            { Key_DoB,              "Födelsedatum" },
                                                            { Key_L,                "D" },
                                                            { Key_M,                "H" },
                                                            { Key_Skater,           "Löpare" },
                                                            { Key_Skaters,          "Löpare" },
                                                            { Key_SeedTimes,        "Kvalificeringstider" },
                                                            { Key_PRs,              "PRs" },
                                                            { Key_SBs,              "SBs" },
                                                            { Key_Time,             "Tid" },
                                                            { Key_Location,         "Plats" },
                                                            { Key_Date,             "Datum" },
                                                            { Key_Competition,      "Tävling" },
                                                            { Key_Continued,        "fortsatt" },
                                                            { Key_White,            "Vit" },
                                                            { Key_Red,              "Röd" },
                                                            { Key_Yellow,           "Gul" },
                                                            { Key_Blue,             "Blå" },
                                                            { Key_Revised,          "Reviderad" },
                                                            { Key_Org,              "Organisation" }
                                                          }, true);
    }
}
