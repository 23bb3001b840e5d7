using System;
using System.IO;
using Vitesse.Competition;
using Vitesse.Competition.Skaters;
using OfficeOpenXml;
using Newtonsoft.Json;
using Vitesse.Lib;

namespace Vitesse.Reports.XLS
{
   /// <summary>
   /// Base class for reports to be saved to *.xlsx spreadsheet files
   /// </summary>
   internal abstract class Report
   {
      /// <summary>
      /// Output file for the report
      /// </summary>
      private FileInfo OutFile
      {
         get;
         set;
      }

      /// <summary>
      /// Basic information about the competition
      /// </summary>
      protected CompetitionInfo CompetitionInfo
      {
         get;
         private set;
      }

      /// <summary>
      /// The Spreadsheet package created to hold the Workbook
      /// </summary>
      protected ExcelPackage Package
      {
         get;
         private set;
      }

      /// <summary>
      /// The time/date portion of the "Generated on" line on worksheets
      /// </summary>
      protected string Generated
      {
         get;
         private set;
      }

      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="outFile">The output file</param>
      /// <param name="competitionInfo">Basic information about the competition to report on</param>
      public Report( FileInfo outFile, CompetitionInfo competitionInfo )
      {
         OutFile = outFile;

         this.CompetitionInfo = competitionInfo;
      }

      /// <summary>
      /// Generate the report to the output file
      /// </summary>
      public virtual void Generate()
      {
         // With no output file nothing is built or saved.
         if (OutFile == null)
         {
            return;
         }

         DateTime now = DateTime.Now;

         // Captured once so every worksheet of a report shows the same generated time.
         Generated = DateFormatter.Date( now, false ) + " " + DateFormatter.Time( now );

         // Package must exist before WriteSpreadsheet, which adds its worksheets to it; Save then
         // writes all sheets to OutFile in one go.
         Package = new ExcelPackage( OutFile );

         Package.Workbook.Properties.Author = "skatetiming.example";

         WriteSpreadsheet();

         Package.Save();
      }

      /// <summary>
      /// Subclasses override this method to write their worksheets
      /// </summary>
      protected abstract void WriteSpreadsheet();
   }
}
