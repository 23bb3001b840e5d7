/*
 * Saves the competition's PRs report. The proposed file name is the start date plus "_PRs", with
 * invalid characters replaced. The base class's SelectFile then picks the path and format.
 * OpenFile prepares the file, and the PDF or XLS PRsReport generator for that format writes it.
 */
using Vitesse.Lib;
using System;
using System.IO;

namespace Vitesse.Reports
{
    class PRsReportWriter : ReportWriter
    {
        public PRsReportWriter(Competition.Competition competition) : base(competition)
        {
        }

        public override void Save(FileFormat? defaultFileFormat = null)
        {
            // A competition without participants offers no dialog and writes nothing.
            if (Competition.Participants.Count > 0)
            {
                string filename = DateFormatter.FileNameDate(Competition.StartDate) + "_PRs";
                filename = FileNames.ReplaceInvalidChars(filename);

                Tuple<string, FileFormat> selection;
                // A null selection means no file was chosen, so no report is produced.
                if ((selection = SelectFile(filename, defaultFileFormat, null, null)) != null)
                {
                    GenerateReport(selection.Item1, selection.Item2);
                }
            }
        }

        private void GenerateReport(string filename, FileFormat fileFormat)
        {
            FileInfo file;
            // A null FileInfo skips generation, and a format other than PDF or Excel matches no
            // case, so nothing is generated.
            if ((file = OpenFile(filename)) != null)
            {
                switch (fileFormat)
                {
                    case FileFormat.PDF:
                        new PDF.PRsReport(file, Competition).Generate();
                        break;

                    case FileFormat.Excel:
                        new XLS.PRsReport(file, Competition).Generate();
                        break;
                }
            }
        }
    }
}
