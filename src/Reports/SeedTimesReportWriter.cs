/*
 * Saves a seed-times report for the given ladies' and men's distance lists, with Excel preselected
 * in the dialog. Save runs only when at least one gender has both participants and distances, and
 * the chosen format decides whether the Excel or the PDF report class writes the file.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using Vitesse.Competition;
using Vitesse.Data;
using Vitesse.Lib;


namespace Vitesse.Reports
{
    class SeedTimesReportWriter : ReportWriter
    {
        List<RaceDistance> MensDistances { get; set; }
        List<RaceDistance> LadiesDistances { get; set; }

        public SeedTimesReportWriter(Competition.Competition competition, List<RaceDistance> ladiesDistances, List<RaceDistance> mensDistances) :
            base(competition)
        {
            LadiesDistances = ladiesDistances;
            MensDistances = mensDistances;
        }

        public override void Save(FileFormat? defaultFileFormat = null)
        {
            if ((Competition.Participants.Ladies.Count > 0 && LadiesDistances.Count > 0) ||
                (Competition.Participants.Men.Count > 0 && MensDistances.Count > 0))
            {
                // Format default filename
                string filename = DateFormatter.FileNameDate(Competition.StartDate) + "_SeedTimes";
                filename = FileNames.ReplaceInvalidChars(filename);

                // Passing Excel as the default means the choice made here never changes the shared
                // remembered format, and the user can still switch to PDF in the dialog.
                var fileNameFormat = SelectFile(filename, FileFormat.Excel);

                if (fileNameFormat != null)
                    GenerateReport(fileNameFormat.Item1, fileNameFormat.Item2);
            }
        }

        private void GenerateReport(string filename, FileFormat fileFormat)
        {
            var file = OpenFile(filename);

            if (file != null)
            {
                switch (fileFormat)
                {
                    case FileFormat.Excel :
                        new Reports.XLS.SeedTimesReport(file, Competition, LadiesDistances, MensDistances).Generate();
                        break;
                    case FileFormat.PDF :
                        // Unlike the Excel report, the PDF report receives only the competition
                        // and not the distance lists.
                        new PDF.SeedTimesReport(file, Competition).Generate();
                        break;
                }
            }
        }
    }
}
