/*
 * Saves start lists for one or more races as PDF or Excel. Both report classes are given a
 * CompetitionInfo made from the competition and the same race sequence.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;
using Vitesse.Competition;
using Vitesse.Competition.Races;
using Vitesse.UI;


namespace Vitesse.Reports
{
    class StartListsReportWriter : ReportWriter
    {
        public IEnumerable<Race> Races { get; private set; }

        public StartListsReportWriter(Competition.Competition competition, IEnumerable<Race> races) :
            base(competition)
        {
            Races = races;
        }

        /// <summary>
        /// The single-race constructor wraps the race in a one-element list and reuses the main
        /// constructor.
        /// </summary>
        public StartListsReportWriter(Competition.Competition competition, Race race) :
            this(competition, new List<Race> { race })
        {
        }

        public override void Save(FileFormat? defaultFileFormat = null)
        {
            // Races is an IEnumerable, so Count() walks the sequence; an empty sequence skips the
            // dialog entirely.
            if (Races.Count() > 0)
            {
                // Format default filename
                string filename = Lib.FileNames.StartListDefaultFilename(Competition, Races);
                // allowedFileFormats is left null, so every format is offered, and the chosen
                // format is remembered when no default was passed.
                var fileNameFormat = SelectFile(defaultFileName: filename, defaultFileFormat: defaultFileFormat);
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
                        new Reports.XLS.StartListsReport(file, new CompetitionInfo(Competition), Races).Generate();
                        break;
                    case FileFormat.PDF :
                        new PDF.StartListsReport(file, new CompetitionInfo(Competition), Races).Generate();
                        break;
                }
            }
        }
    }
}
