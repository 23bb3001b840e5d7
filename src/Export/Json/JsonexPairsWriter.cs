/*
 * Writes one or more races, and optionally their participants, as a JSON file. Save proposes a
 * file name built from the competition and the races, then asks the user through the base save
 * dialog. Generate then clears any existing file through OpenFile, and Write serializes the
 * JObject that JsonexCompetition.ToJson builds.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Newtonsoft.Json;

namespace Vitesse.Export.Json
{
    class JsonexPairsWriter : JsonexWriter
    {
        public IEnumerable<Competition.Races.Race> Races { get; private set; }

        public JsonexPairsWriter(Competition.Competition competition, IEnumerable<Competition.Races.Race> races)
            : base(competition)
        {
            Races = races;
        }

        /// <summary>
        /// A single race is wrapped in a one-element list so that both constructors share one path.
        /// </summary>
        public JsonexPairsWriter(Competition.Competition competition, Competition.Races.Race race)
            : this(competition, new List<Competition.Races.Race>() { race })
        {

        }

        public void Save(bool participants = false)
        {
            string defaultFilename = Lib.FileNames.StartListDefaultFilename(Competition, Races);

            string? filename = SelectFile(defaultFilename);

            if(filename != null)
            {
                Generate(filename, participants);
            }
            
        }

        /// <summary>
        /// The parameterless override writes without participant data.
        /// </summary>
        public override void Save()
        {
            Save(false);
        }

        private void Generate(string filename, bool participants = false)
        {
            var fileInfo = OpenFile(filename);
            if(fileInfo != null)
            {
                Write(fileInfo, participants);
            }
        }

        internal void Write(FileInfo fileInfo, bool participants)
        {
            var competitionJson = JsonexCompetition.ToJson(Competition, Races, participants);

            // Disposing the JsonTextWriter and then the StreamWriter flushes the JSON to disk
            // before the file is closed.
            using (StreamWriter stream = new StreamWriter(fileInfo.FullName))
            {
                using (var writer = new JsonTextWriter(stream))
                {
                    competitionJson.WriteTo(writer);
                }
            }
        }

    }
}
