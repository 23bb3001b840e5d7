/*
 * Stores a list of strings in the NativeNames application setting as JSON of the form
 * {"native":[...]} and reads it back. Save serialises through ToJson and saves the settings at
 * once; Get parses the setting and hands the object to FromJson.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Vitesse.Json;
using Vitesse.Properties;

namespace Vitesse.Options {

    internal class NativeNames {

        public const string KeyJson_native = "native";

        /// <summary>
        /// An empty setting, text that is not a JSON object, or a failed parse all yield an empty
        /// list rather than an exception.
        /// </summary>
        public static IEnumerable<string> Get() {
            if (!string.IsNullOrWhiteSpace(Settings.Default.NativeNames)) {
                StringReader reader = new StringReader(Settings.Default.NativeNames);
                try {
                    return FromJson((JObject)JObject.ReadFrom(new JsonTextReader(reader)));
                } catch {
                    ;
                }
            }
            return new List<string>();
        }

        /// <summary>
        /// Replaces the whole stored list with the given sequence and saves the settings at once.
        /// </summary>
        public static void Save(IEnumerable<string> countries) {
            StringBuilder settingsBuilder = new StringBuilder();
            using (JsonWriter writer = new JsonTextWriter(new StringWriter(settingsBuilder))) {
                ToJson(countries).WriteTo(writer);
            }
            Settings.Default.NativeNames = settingsBuilder.ToString();
            Settings.Default.Save();
        }

        public static JObject ToJson(IEnumerable<string> countries) {
            JObject o = new JObject();
            JArray c = new JArray();
            // Items are written in the order given, and duplicates are kept.
            foreach (var code in countries) {
                c.Add(code);
            }
            o.Add(new JProperty(KeyJson_native, c));
            return o;
        }

        /// <summary>
        /// An error part-way through keeps the items read before it, so the result can be a partial
        /// list rather than empty.
        /// </summary>
        public static List<string> FromJson(JObject o) {
            List<string> c = new List<string>();
            try {
                var countries = JsonParser.GetArray(o, KeyJson_native);
                foreach (var code in countries) {
                    c.Add((string)code);
                }
            } catch {
                ;
            }
            return c;
        }
    }
}
