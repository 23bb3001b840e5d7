/*
 * Saves a participant report for the competition as PDF or Excel, with a default name built from
 * the start date plus "_SBs". Nothing happens when there are no participants or when the user
 * cancels the dialog.
 */
using Vitesse.Competition;
using Vitesse.Lib;


namespace Vitesse.Reports
{
    class SBsReportWriter : ReportWriter
    {
        public SBsReportWriter(Competition.Competition competition) :
            base(competition)
        {
        }

        /// <summary>
        /// defaultFileFormat only preselects the dialog filter; passing one also keeps the user's
        /// choice from becoming the shared remembered format.
        /// </summary>
        public override void Save(FileFormat? defaultFileFormat = null)
        {
            if (Competition.Participants.Count > 0)
            {
                // Format default filename
                string filename = DateFormatter.FileNameDate(Competition.StartDate) + "_SBs";
                filename = FileNames.ReplaceInvalidChars(filename);

                var fileNameFormat = SelectFile(filename, defaultFileFormat);

                if (fileNameFormat != null)
                    GenerateReport(fileNameFormat.Item1, fileNameFormat.Item2);
            }
        }

        /// <summary>
        /// A null from OpenFile means the old file could not be removed, so no report is written.
        /// </summary>
        private void GenerateReport(string filename, FileFormat fileFormat)
        {
            var file = OpenFile(filename);

            if (file != null)
            {
                switch (fileFormat)
                {
                    case FileFormat.Excel :
                        new Reports.XLS.SBsReport(file, Competition).Generate();
                        break;
                    case FileFormat.PDF :
                        new PDF.SBsReport(file, Competition).Generate();
                        break;
                }
            }


        }
    }
}
