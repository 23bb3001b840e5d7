/*
 * Exports the competition's participants as a FinishLynx participant (ppl) file. Save opens a file
 * dialog only when there are participants. The base class's OpenFile removes any existing file,
 * and Write then produces the content in ASCII. The content is three semicolon-prefixed header
 * lines for name, venue and date, then one comma-separated line per participant, sorted by race
 * number.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using Vitesse.Lib;
using Vitesse.Reports;

namespace Vitesse.Export.FinishLynx
{
    class LynxPpl : LynxWriter
    {
        public const String FilenameDefault = "lynx.ppl";

        public LynxPpl(Competition.Competition competition) : base(competition)
        {
        }

        public override void Save()
        {
            // With no participants, no dialog is shown and no file is written.
            if (Competition.Participants.Count > 0)
            {
                string? filename = SelectFile(FilenameDefault, FileFormat.PPL);

                if (filename != null)
                {
                    Generate(filename);
                }
            }
        }

        private void Generate(string filename)
        {
            // A null result means deleting the old file failed and the user was already told, so
            // nothing is written.
            var fileInfo = OpenFile(filename);
            if (fileInfo != null)
            {
                Write(fileInfo);
            }
        }

        internal void Write(System.IO.FileInfo fileInfo)
        {
            // ASCII encoding with append set to false. Names and clubs pass through
            // UnicodeToAsciiMap first.
            using (System.IO.StreamWriter stream = new System.IO.StreamWriter(fileInfo.FullName, false, Encoding.ASCII))
            {
                WriteHeader(stream);
                WriteParticipants(stream);
                stream.Close();
            }
        }

        private void WriteHeader(System.IO.StreamWriter writer)
        {
            CompetitionInfo competitionInfo = new CompetitionInfo(Competition);

            // The leading semicolon marks each header line, and the order is fixed as name, venue,
            // date.
            writer.WriteLine(";" + competitionInfo.Name);
            writer.WriteLine(";" + competitionInfo.Venue);
            writer.WriteLine(";" + competitionInfo.Date);
        }

        private void WriteParticipants(System.IO.StreamWriter writer)
        {
            // Sorted by race number so that lines come out in start-number order.
            var sortedParticipants = Competition.Participants.OrderBy(p => p.RaceNumber);
            foreach (var participant in sortedParticipants)
            {
                // Family and given name are joined by a comma, so each line has four fields, for
                // example "12,Family,Given,Org".
                string name = UnicodeToAsciiMap.ToAscii(participant.Info.FamilyName + "," + participant.Info.GivenName);
                writer.WriteLine(participant.RaceNumber.ToString() + "," + name + "," + UnicodeToAsciiMap.ToAscii(participant.Info.Org));
            }
        }
    }
}
