/*
 * Holds one language's terms as a key-to-text dictionary, with its name and a flag marking
 * built-in tables. The indexer reads terms without throwing, and the copy constructor gives an
 * independent dictionary so built-in tables can be copied and edited safely.
 */
using System;
using System.Collections.Generic;

namespace Vitesse.Options {

    internal class Translations {

        public string                       Language    { get; private set; }
        public Dictionary<string, string>   Translation { get; private set; }
        public bool                         BuiltIn     { get; private set; }

        public Translations(string language, Dictionary<string, string> translation, bool builtIn=false) {
            Language   = language;
            // The dictionary is kept by reference, so a caller that changes it later also changes
            // this table.
            Translation = translation;
            BuiltIn     = builtIn;
        }

        public Translations(Translations orig) {
            Language    = orig.Language;
            BuiltIn     = orig.BuiltIn;
            // Copies the dictionary, so later edits to either table leave the other unchanged.
            Translation = new Dictionary<string, string>(orig.Translation);
        }

        public Translations(string language="") : this(language, new Dictionary<string, string>(), false) {
            ;
        }

        /// <summary>
        /// A missing key or a failed lookup returns an empty string; setting a key adds or
        /// overwrites it.
        /// </summary>
        public string this[string key] {
            get {
                string value = "";
                try {
                    value = Translation[key];
                } catch {
                    ;
                }
                return value;
            }
            set {
                Translation[key] = value;
            }
        }

        /// <summary>
        /// Compares only the keys of this table. Each value is looked up in other, where a missing
        /// key reads as empty. Extra keys in other do not affect the result, so a.Equals(b) and
        /// b.Equals(a) can differ.
        /// </summary>
        public bool Equals(Translations other) {
            if (this.Language != other.Language) { return false; }
            foreach (var e in Translation) {
                if (!other[e.Key].Equals(e.Value)) { return false; }
            }
            return true;
        }
    }
}
