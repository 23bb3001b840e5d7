/*
 * Writes one worksheet for a single race distance, listing each skater's seed time with the
 * location, date and competition where it was set. The constructor stores the skaters, the
 * distance and the seed-date window. DefineColumns lays out fixed, keyed columns, with a club
 * column only when the skaters have clubs. Write emits a title line, a skater count and a header
 * row, then one row per skater, an autofilter over header and data, and a page footer. Every cell
 * is placed by looking up its column key, so header, rows and column layout must agree on which
 * keys exist.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Vitesse.Data;
using Vitesse.Data.Skaters;
using Vitesse.Competition.Skaters;
using Vitesse.Lib;
using Vitesse.Options;
using Vitesse.Competition;

namespace Vitesse.Reports.XLS
{
   /// <summary>
   /// Worksheet containing seed times for skaters in a single distance
   /// </summary>
   internal class SeedTimesDistanceWorksheet : Worksheet
   {
      // Column header keys
      const string colKey_Number      = "Number";
      const string colKey_Name        = "Name";
      const string colKey_Club        = "Club";
      const string colKey_Country     = "Country";
      const string colKey_AgeClass    = "AgeClass";
      const string colKey_Time        = "Time";
      const string colKey_Location    = "Location";
      const string colKey_Date        = "Date";
      const string colKey_Competition = "Competition";

      /// <summary>
      /// Selects which entry of each skater's SeedTimes is shown on this sheet.
      /// </summary>
      private RaceDistance        Distance  { get; set; }

      private ParticipantsView Skaters   { get; set; }

      /// <summary>
      /// Supplies the start and end dates printed in the title.
      /// </summary>
      private SeedTimesConfig     SeedDates { get; set; }

      /// <summary>
      /// The sheet is named for the gender and the distance, as a workbook holds no two sheets of
      /// one name.
      /// </summary>
      public SeedTimesDistanceWorksheet(
         ExcelPackage               package,
         CompetitionInfo            competitionInfo,
         string                     generated,
         string                     name,
         SeedTimesConfig            seedDates,
         ParticipantsView           skaters,
         RaceDistance               distance )
         : base( package, competitionInfo, generated, name + " " + distance.ToShortString() )
      {
         Skaters   = skaters;
         // This one flag gates the club column in DefineColumns, WriteHeader and WriteParticipant
         // alike, so no method looks up a "Club" key that was never added.
         HaveClubs = skaters.HaveClubs;

         this.Distance = distance;

         SeedDates      = seedDates;
      }

      /// <summary>
      /// Write the worksheet
      /// </summary>
      public override void Write()
      {
         base.Write();

         this.Row += this.WriteHeader( this.Row );
         // WriteHeader leaves Row on the first data row, so Row - 1 is the column header row. For
         // example, starting at 5, the header writes rows 5 to 7 and returns 3, so Row is 8 and
         // start is 7.
         int start = Row - 1;

         foreach (Participant skater in Skaters)
         {
            Row += this.WriteParticipant( Row, skater );
         }

         // The filter runs from the header row to the last skater row, and from column 1 to the
         // Competition column, which is always defined last. With no skaters it covers just the
         // header row.
         XLSWorksheet.Cells[start, 1, Row - 1, Columns[colKey_Competition].Position].AutoFilter = true;

         Row += PageFooter( Row );
      }

      /// <summary>
      /// Write the header.
      /// </summary>
      /// <param name="row">The row offset to write at</param>
      /// <returns>The row after the header</returns>
      private int WriteHeader( int row )
      {
         var lang  = Language.GetInstance();
         int start = row;

         // Name already carries the gender and distance, so the title reads as name, the "seeds"
         // word, then the seed-date range in brackets.
         WriteCell( row, 1, Name + " - " + lang["seeds"] + " (" + Vitesse.Lib.DateFormatter.Dates( this.SeedDates.StartDate, this.SeedDates.EndDate, false ) + ")" );
         StyleCell( row, 1, new CellStyle( size: 14, bold: true ) );

         ++row;
         // A count of 0 or 1 gets the singular word; only counts above one get the plural.
         WriteCell( row, 1, Skaters.Count.ToString() + " " + (Skaters.Count > 1 ? lang["skaters"] : lang["skater"]) );

         // Write the header row

         ++row;

         WriteCell( row, Columns[colKey_Number     ], lang["num"] );

         WriteCell( row, Columns[colKey_Name       ], lang["name"] );

         if (HaveClubs)
         {
            WriteCell(row, Columns[colKey_Club], lang["org"]);
         }

         WriteCell( row, Columns[colKey_Country    ], lang["nat"  ] );
         WriteCell( row, Columns[colKey_AgeClass   ], lang["age"  ] );
         WriteCell( row, Columns[colKey_Time       ], lang["time" ] );
         WriteCell( row, Columns[colKey_Location   ], lang["location" ] );
         WriteCell( row, Columns[colKey_Date       ], lang["date" ] );
         WriteCell( row, Columns[colKey_Competition], lang["comp" ] );

         // Apply formatting to the header rows
         StyleRange(row - 1, 1, row, Columns[colKey_Competition].Position, new CellStyle(bold: true, background: System.Drawing.Color.LightGray));

         // The row is advanced before freezing, so the freeze line falls below the header row.
         ++row;

         // Freezing at (row, 1) pins every row above row (title, count and header) and no columns,
         // so headings stay visible while the list scrolls.
         XLSWorksheet.View.FreezePanes( row, 1 );

         // Three rows are used (title, count and header), so this returns 3.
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
         WriteCell( row, Columns[colKey_Number   ], skater.RaceNumber );
         WriteCell( row, Columns[colKey_Name     ], skater.Info.Name );

         if (HaveClubs)
         {
            WriteCell(row, Columns[colKey_Club], skater.Info.Club);
         }

         WriteCell( row, Columns[colKey_Country  ], skater.Info.Country );
         // Unlike the summary sheet, the age class is written as it stands, "?" included.
         WriteCell( row, Columns[colKey_AgeClass ], skater.AgeClass );

         // One lookup by this sheet's distance provides the time, location, date and competition
         // name written below.
         SkaterBest seedTime = skater.SeedTimes[this.Distance];

         WriteCell( row, Columns[colKey_Time     ], seedTime.Time.TimeXLS );
         WriteCell( row, Columns[colKey_Location ], seedTime.Location );
         WriteCell( row, Columns[colKey_Date     ], Vitesse.Lib.DateFormatter.Date( seedTime.Date, shortMonth: false ) );
         WriteCell( row, Columns[colKey_Competition], seedTime.CompetitionName );

         return 1;
      }

      /// <summary>
      /// Define the columns
      /// </summary>
      protected override void DefineColumns()
      {
         base.DefineColumns();

         // Positions count up from 1 in the order added. With clubs, Club is 3 and Competition is
         // 9; without clubs, Competition is 8.
         int c = 1;

         Columns.Add( colKey_Number      , new ColumnDefinition( c++,  5 ) );
         Columns.Add( colKey_Name        , new ColumnDefinition( c++, 40 ) );

         // Leaving Club out shifts every later column one place left. The header and row writers
         // check the same flag, so their key lookups still match.
         if (HaveClubs)
         {
            Columns.Add(colKey_Club, new ColumnDefinition(c++, 14));
         }

         Columns.Add( colKey_Country     , new ColumnDefinition( c++,  8 ) );
         Columns.Add( colKey_AgeClass    , new ColumnDefinition( c++,  6 ) );
         Columns.Add( colKey_Time        , new ColumnDefinition( c++, 10 ) );
         Columns.Add( colKey_Location    , new ColumnDefinition( c++, 30 ) );
         Columns.Add( colKey_Date        , new ColumnDefinition( c++, 20 ) );
         // Competition is the rightmost column; Write's autofilter and WriteHeader's header
         // styling both use its position as their right edge.
         Columns.Add( colKey_Competition , new ColumnDefinition( c++, 30 ) );
      }
   }
}
