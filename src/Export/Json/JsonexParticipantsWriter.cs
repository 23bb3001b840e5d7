/*
 * Exports the participants of the competition as JSON through the base save dialog. The default
 * name is the formatted start date plus "_Participants", and Write asks JsonexCompetition for
 * participant data without races.
 */
using System.IO;
using System.Windows;
using Newtonsoft.Json;

namespace Vitesse.Export.Json
{
    class JsonexParticipantsWriter : JsonexWriter
    {
        public JsonexParticipantsWriter(Competition.Competition competition) : base(competition)
        {
        }

        public override void Save()
        {

            string defaultFilename = Lib.DateFormatter.FileNameDate(Competition.StartDate) + "_Participants";
            // Characters that are not valid in file names are replaced so that the dialog gets a
            // usable default name.
            defaultFilename = Lib.FileNames.ReplaceInvalidChars(defaultFilename);

            string? filename = SelectFile(defaultFilename);

            if (filename != null)
            {
                Generate(filename);
            }
        }

        private void Generate(string filename)
        {
            var fileInfo = OpenFile(filename);
            if (fileInfo != null)
            {
                Write(fileInfo);
            }
        }

        internal void Write(FileInfo fileInfo)
        {
            // Null races with participants set to true: the output carries participants but no
            // race data.
            var competitionJson = JsonexCompetition.ToJson(Competition, null, true);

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
