/*
 * Builds the seed-times workbook. For each gender that has both skaters and distances, it writes a
 * summary sheet over all that gender's distances and then one sheet per distance. Generate skips
 * the file entirely when no gender qualifies. Otherwise the base Generate creates the package,
 * calls WriteSpreadsheet and saves.
 */
using System.Collections.Generic;
using System.IO;
using OfficeOpenXml;
using Vitesse.Competition;
using Vitesse.Competition.Skaters;
using Vitesse.Data;
using Vitesse.Data.Skaters;
using Vitesse.Lib;
using Vitesse.Options;

namespace Vitesse.Reports.XLS
{
   /// <summary>
   /// Report of all distance best times
   /// </summary>
   internal class SeedTimesReport : Report
   {
      public SeedTimesReport( FileInfo outFile, Competition.Competition competition, List<RaceDistance> ladiesDistances, List<RaceDistance> mensDistances )
         : base( outFile, new CompetitionInfo( competition ) )
      {
         this.Competition = competition;

         LadiesDistances = ladiesDistances;
         MensDistances   = mensDistances;
      }

      /// <summary>
      /// Generate the report if there are skaters and distances to report on
      /// </summary>
      public override void Generate()
      {
         // Without at least one gender that has both skaters and distances, the base Generate is
         // never called, so no package is created and no file is saved.
         if ((Competition.Participants.Ladies.Count > 0 && LadiesDistances.Count > 0) ||
             (Competition.Participants.Men.Count   > 0 && MensDistances.Count   > 0))
         {
            base.Generate();
         }
      }

      protected override void WriteSpreadsheet()
      {
         var lang = Language.GetInstance();

         Package.Workbook.Properties.Title = "SeedTimes";

         // Both summaries are written before any per-distance sheet, so sheets are created as:
         // women's summary, men's summary, women's distances, men's distances.
         if (Competition.Participants.Ladies.Count > 0 && LadiesDistances.Count > 0)
         {
            new SeedTimesSummaryWorksheet( Package, CompetitionInfo, Generated, lang[ "women" ], Competition.SeedTimesConfig, Competition.Participants.Ladies, LadiesDistances ).Write();
         }

         if (Competition.Participants.Men.Count > 0 && MensDistances.Count > 0)
         {
            new SeedTimesSummaryWorksheet( Package, CompetitionInfo, Generated, lang["men"], Competition.SeedTimesConfig, Competition.Participants.Men, MensDistances ).Write();
         }

         // This repeats the same test as the women's summary, so a gender gets distance sheets
         // exactly when it gets a summary.
         if (Competition.Participants.Ladies.Count > 0 && LadiesDistances.Count > 0)
         {
            foreach (RaceDistance distance in LadiesDistances)
            {
               new SeedTimesDistanceWorksheet( Package, CompetitionInfo, Generated, lang[ "women" ], Competition.SeedTimesConfig, Competition.Participants.Ladies, distance ).Write();
            }
         }

         if (Competition.Participants.Men.Count > 0 && MensDistances.Count > 0)
         {
            foreach (RaceDistance distance in MensDistances)
            {
               // Each sheet name joins the gender word and the distance's short string, so the
               // women's and men's sheets for the same distance get different names.
               new SeedTimesDistanceWorksheet( Package, CompetitionInfo, Generated, lang["men"], Competition.SeedTimesConfig, Competition.Participants.Men, distance ).Write();
            }
         }

      }

      private Competition.Competition Competition { get; set; }

      private List<RaceDistance> MensDistances { get; set; }

      private List<RaceDistance> LadiesDistances { get; set; }
   }
}
