/*
 * Saves the participants report, following the same steps as the PRs writer. It proposes the start
 * date plus "_Participants" as a cleaned file name and lets SelectFile choose the path and format.
 * It then hands the opened file to the PDF or XLS ParticipantsReport generator.
 */
using Vitesse.Lib;
using System;
using System.IO;

namespace Vitesse.Reports
{
    class ParticipantsReportWriter : ReportWriter
    {
        public ParticipantsReportWriter(Competition.Competition competition) : base(competition)
        {
        }

        public override void Save(FileFormat? defaultFileFormat = null)
        {
            // Nothing is offered or written while the participant list is empty.
            if (Competition.Participants.Count > 0)
            {
                string filename = DateFormatter.FileNameDate(Competition.StartDate) + "_Participants";
                filename = FileNames.ReplaceInvalidChars(filename);

                Tuple<string, FileFormat> selection;
                // When SelectFile returns null, the save ends here without creating a file.
                if ((selection = SelectFile(filename, defaultFileFormat, null, null)) != null)
                {
                    GenerateReport(selection.Item1, selection.Item2);
                }
            }
        }

        private void GenerateReport(string filename, FileFormat fileFormat)
        {
            FileInfo file;
            // GenerateReport does nothing if OpenFile returns null, and a format outside the two
            // cases falls through the switch.
            if ((file = OpenFile(filename)) != null)
            {
                switch (fileFormat)
                {
                    case FileFormat.PDF:
                        new PDF.ParticipantsReport(file, Competition).Generate();
                        break;

                    case FileFormat.Excel:
                        new XLS.ParticipantsReport(file, Competition).Generate();
                        break;
                }
            }
        }
    }
}
