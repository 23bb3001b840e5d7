/*
 * Keeps a single shared registry of import formats, persisted as JSON in the application settings.
 * The registry holds a built-in default format with Name, IOC and AgeClass columns. That format
 * cannot be deleted, is not written out, and is rebuilt by the constructor. ParticipantsFormat and
 * RacesFormat point at the formats chosen for two kinds of import. They start at the default and
 * are restored by name when saved settings load. Changes to the underlying list are forwarded as
 * CollectionChanged events with the registry as sender.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using Vitesse.Json;
using Vitesse.Properties;

namespace Vitesse.Competition.Skaters
{
    class ImportFormats : INotifyCollectionChanged, IEnumerable<ImportFormat>
    {
        private const string defaultName = "<default>";
        private static ImportFormats instance;

        private const string key_formats = "formats";
        private const string key_participantsFormat = "participants";
        private const string key_racesFormat = "races";

        private ObservableCollection<ImportFormat> Formats { get; set; } = new ObservableCollection<ImportFormat>();
        public ImportFormat ParticipantsFormat { get; set; }
        public ImportFormat RacesFormat { get; set; }
        public ImportFormat DefaultFormat { get; private set; }


        /// <summary>
        /// Order matters: the default must exist before FromJson runs, since its Clear re-adds the
        /// default and resets both selections to it.
        /// </summary>
        private ImportFormats()
        {
            Formats.CollectionChanged += Formats_CollectionChanged;
            DefaultFormatInit();
            ParticipantsFormat = DefaultFormat;
            RacesFormat = DefaultFormat;

            if (!string.IsNullOrWhiteSpace(Settings.Default.ImportFormats)) FromJson(JToken.Parse(Settings.Default.ImportFormats));
        }

        private void DefaultFormatInit()
        {
            DefaultFormat = new ImportFormat(defaultName);
            DefaultFormat.ColumnAdd(new ImportFormat.ColumnInfo(ImportFormat.ColumnType.Name));
            DefaultFormat.ColumnAdd(new ImportFormat.ColumnInfo(ImportFormat.ColumnType.IOC));
            DefaultFormat.ColumnAdd(new ImportFormat.ColumnInfo(ImportFormat.ColumnType.AgeClass));
            FormatAdd(DefaultFormat);
        }

        /// <summary>
        /// Uses an exact, case-sensitive comparison and returns the first match. A saved format
        /// with the default's name is shadowed by the default, which is added first after every
        /// Clear.
        /// </summary>
        public ImportFormat FormatFind(string name)
        {
            foreach (ImportFormat format in Formats)
            {
                if (format.Name.Equals(name)) return format;
            }
            return null;
        }

        public void FormatAdd(ImportFormat format)
        {
            // Adding the same instance twice is ignored; distinct formats with the same name are
            // both kept.
            if (!Formats.Contains(format)) Formats.Add(format);
        }

        public void FormatDelete(ImportFormat format)
        {
            // The default format is never removed.
            if (format != DefaultFormat && Formats.Contains(format)) Formats.Remove(format);
        }

        public void Clear()
        {
            Formats.Clear();
            FormatAdd(DefaultFormat);
            ParticipantsFormat = DefaultFormat;
            RacesFormat = DefaultFormat;
        }

        public bool Contains(ImportFormat format)
        {
            return Formats.Contains(format);
        }

        public void Save()
        {
            // Stores the JSON text that the constructor parses when the registry is next created.
            Settings.Default.ImportFormats = ToJson().ToString();
            Settings.Default.Save();
        }




        /// <summary>
        /// Creates the instance lazily, so the first call also loads the saved formats.
        /// </summary>
        public static ImportFormats GetInstance()
        {
            if (instance == null) instance = new ImportFormats();
            return instance;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null) CollectionChanged(this, e);
        }
        /// <summary>
        /// Re-raises the list's events from the registry, so listeners never see the private
        /// collection.
        /// </summary>
        private void Formats_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnCollectionChanged(e);
        }

        public IEnumerator<ImportFormat> GetEnumerator()
        {
            return Formats.GetEnumerator();
        }

        private IEnumerator GetEnumeratorT()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Non-generic enumeration reuses the generic enumerator.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumeratorT();
        }

        private JObject ToJson()
        {
            JObject o = new JObject(
                new JProperty(key_participantsFormat, ParticipantsFormat.Name),
                new JProperty(key_racesFormat, RacesFormat.Name)
                );

            JArray a = new JArray();
            foreach (ImportFormat format in Formats)
            {
                // The default is skipped because the constructor rebuilds it.
                if (format != DefaultFormat) a.Add(format.ToJson());
            }

            o.Add(new JProperty(key_formats, a));

            return o;
        }

        private void FromJson(JToken o)
        {
            // Starts from a registry holding only the default, with both selections on it.
            Clear();
            foreach (JToken t in JsonParser.GetArray(o, key_formats))
            {
                FormatAdd(new ImportFormat(t));
            }
            // Selections are stored by name; a blank or unknown name leaves the default selected.
            string s = JsonParser.GetString(o, key_participantsFormat);
            if (!string.IsNullOrWhiteSpace(s))
            {
                ImportFormat format = FormatFind(s);
                if (format != null) ParticipantsFormat = format;
            }
            s = JsonParser.GetString(o, key_racesFormat);
            if (!string.IsNullOrWhiteSpace(s))
            {
                ImportFormat format = FormatFind(s);
                if (format != null) RacesFormat = format;
            }
        }

    }
}
