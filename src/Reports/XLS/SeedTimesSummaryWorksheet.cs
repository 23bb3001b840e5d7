/*
 * Writes one sheet per gender with a row per skater: number, name, optional club, country, age
 * class and date of birth, then one seed-time column per distance. DefineColumns adds the fixed
 * columns and one 10-wide column per distance, keyed by DistanceKey, and records the last one as
 * LastColumn. WriteHeader and WriteParticipant place cells through those same keys, and Write and
 * WriteHeader both use LastColumn as the right edge of the autofilter and header styling. The
 * title shows the seed-date window.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Vitesse.Data;
using Vitesse.Data.Skaters;
using Vitesse.Competition.Skaters;
using Vitesse.Lib;
using Vitesse.Options;
using System.Drawing;
using Vitesse.Competition;

namespace Vitesse.Reports.XLS
{
   /// <summary>
   /// Summary worksheet of all of the participants, showing the seed times for the competition
   /// </summary>
   internal class SeedTimesSummaryWorksheet : Worksheet
   {
      // Column header keys
      const string colKey_Number   = "Number";
      const string colKey_Name     = "Name";
      const string colKey_Club     = "Club";
      const string colKey_Country  = "Country";
      const string colKey_AgeClass = "AgeClass";
      const string colKey_DoB      = "DoB";
      /// <summary>
      /// DistanceKey appends the distance's Distance value to this prefix. A Distance of 1500, for
      /// example, gives the key "D_1500".
      /// </summary>
      const string colKey_Distance = "D_";

      private ParticipantsView Skaters { get; set; }

      /// <summary>
      /// Enumerated in DefineColumns, WriteHeader and WriteParticipant. Cells are matched to
      /// columns by key, not by loop order.
      /// </summary>
      private IEnumerable<RaceDistance> Distances { get; set; }

      private SeedTimesConfig           SeedDates { get; set; }

      /// <summary>
      /// The last used column definition
      /// </summary>
      private ColumnDefinition LastColumn { get; set; }

      public SeedTimesSummaryWorksheet(
         ExcelPackage               package,
         CompetitionInfo            competitionInfo,
         string                     generated,
         string                     name,
         SeedTimesConfig            seedDates,
         ParticipantsView           skaters,
         IEnumerable<RaceDistance>  distances )
         : base( package, competitionInfo, generated, name )
      {
         Skaters   = skaters;
         HaveClubs = skaters.HaveClubs;

         this.Distances = distances;

         SeedDates      = seedDates;
      }

      /// <summary>
      /// Only the Distance value goes into the key, so two entries sharing that value would map to
      /// the same column key.
      /// </summary>
      private string DistanceKey( RaceDistance d )
      {
         return colKey_Distance + d.Distance.ToString();
      }

      public override void Write()
      {
         base.Write();

         Row += this.WriteHeader( Row );
         // Row - 1 is the column header row; the header block is 3 rows, so starting at 5 gives
         // start = 7.
         int start = Row - 1;

         foreach (Participant skater in Skaters)
         {
            Row += this.WriteParticipant( Row, skater );
         }

         // LastColumn is assigned only inside DefineColumns' distance loop, so this needs at least
         // one distance. SeedTimesReport creates this sheet only when the gender's distance list
         // is non-empty.
         XLSWorksheet.Cells[start, 1, Row - 1, LastColumn.Position].AutoFilter = true;

         Row += PageFooter( Row );
      }

      /// <summary>
      /// Write the header.
      /// </summary>
      /// <param name="row">The row offset to write at</param>
      /// <returns>The row after the header</returns>
      private int WriteHeader( int row )
      {
         var   lang  = Language.GetInstance();
         int   start = row;
         
         // Name is the gender word here; the seed-date range follows in brackets.
         WriteCell  ( row, 1, Name + " - " + lang["seeds"] + " (" + Vitesse.Lib.DateFormatter.Dates( SeedDates.StartDate, SeedDates.EndDate, shortMonth: false ) + ")" );
         StyleCell  ( row, 1, new CellStyle( size: 14, bold: true ) );

         ++row;
         WriteCell  ( row, 1, Skaters.Count.ToString() + " " + (Skaters.Count > 1 ? lang["skaters"] : lang["skater"]) );

         // Write the header row

         ++row;

         WriteCell( row, Columns[colKey_Number ], lang["num"] );
         WriteCell( row, Columns[colKey_Name   ], lang["name"] );

         if (HaveClubs)
         {
            WriteCell(row, Columns[colKey_Club], lang["org"]);
         }

         WriteCell( row, Columns[colKey_Country ], lang["nat"] );
         WriteCell( row, Columns[colKey_AgeClass], lang["age"] );
         WriteCell( row, Columns[colKey_DoB     ], lang["dob"] );

         // Each header shows the distance's short string in the column found by its key.
         foreach (RaceDistance d in Distances)
         {
            WriteCell( row, Columns[DistanceKey( d )], d.ToShortString() );
         }

         // Apply formatting to the header rows
         StyleRange( row - 1, 1, row, LastColumn.Position, new CellStyle( bold: true, background: Color.LightGray ) );

         // Title, count and header take 3 rows, which is the value returned.
         ++row;

         return row - start;
      }

      /// <summary>
      /// Write details for a particpant
      /// </summary>
      /// <param name="row">The row offset to write at</param>
      /// <param name="skater">The skater</param>
      /// <returns>Number of rows occupied</returns>
      private int WriteParticipant( int row, Participant skater )
      {
         WriteCell( row, Columns[colKey_Number  ], skater.RaceNumber );
         WriteCell( row, Columns[colKey_Name    ], skater.Info.Name );

         if (HaveClubs)
         {
            WriteCell(row, Columns[colKey_Club], skater.Info.Club);
         }

         WriteCell( row, Columns[colKey_Country ], skater.Info.Country );
         // Any "?" in the age class is removed before writing.
         WriteCell( row, Columns[colKey_AgeClass], skater.AgeClass.Replace("?","") );
         WriteCell( row, Columns[colKey_DoB     ], Vitesse.Lib.DateFormatter.Date( skater.Info.DateOfBirth, shortMonth: false ) );

         foreach (RaceDistance d in Distances)
         {
            // Only the time is shown here; location, date and competition appear on the
            // per-distance sheets.
            SkaterBest seedTime = skater.SeedTimes[d];

            WriteCell( row, Columns[DistanceKey( d )], seedTime.Time.TimeXLS );
         }

         return 1;
      }

      /// <summary>
      /// Define the columns
      /// </summary>
      protected override void DefineColumns()
      {
         base.DefineColumns();

         // Without clubs, DoB sits at 5 and distances start at 6, so three distances put
         // LastColumn at 8.
         int c = 1;

         Columns.Add( colKey_Number  , new ColumnDefinition( c++,  5 ) );
         Columns.Add( colKey_Name    , new ColumnDefinition( c++, 40 ) );

         if (HaveClubs)
         {
            Columns.Add(colKey_Club, new ColumnDefinition(c++, 14));
         }

         Columns.Add( colKey_Country , new ColumnDefinition( c++,  8 ) );
         Columns.Add( colKey_AgeClass, new ColumnDefinition( c++,  6 ) );
         Columns.Add( colKey_DoB     , new ColumnDefinition( c++, 20 ) );
         
         foreach (RaceDistance d in Distances)
         {
            ColumnDefinition cd = new ColumnDefinition( c++, 10 );

            Columns.Add( DistanceKey( d ), cd );

            // After the loop, LastColumn is the last distance's column and therefore the sheet's
            // rightmost column.
            LastColumn = cd;
         }
      }
   }
}
