using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Vitesse.Data;
using Vitesse.Data.Skaters;
using Vitesse.Competition.Races;
using Vitesse.Competition.Skaters;
using Vitesse.Lib;
using Vitesse.Options;
using System.Drawing;
using Vitesse.Competition;

namespace Vitesse.Reports.XLS
{
   /// <summary>
   /// Summary worksheet of all of the participants
   /// </summary>
   internal class ParticipantsSummaryWorksheet : Worksheet
   {
      /// <summary>
      /// Races on a particular starting date.
      ///   e.g., a cross-over weekend might have 3 starting dates
      /// </summary>
      private class RacesForDate
      {
         /// <summary>
         /// Key into racesByDate; races are grouped by their exact DateTime value, so two races on
         /// the same day at different times fall into separate groups.
         /// </summary>
         public DateTime Date { get; private set; }

         public List<Race> Races { get; private set; } // Races on this date

         /// <summary>
         /// First column for the races on this date.
         /// </summary>
         public ColumnDefinition ColumnStart { get; set; }

         /// <summary>
         /// Last column for the races on this date
         /// </summary>
         public ColumnDefinition ColumnEnd { get; set; }

         public RacesForDate( DateTime date )
         {
            Date  = date;
            Races = new List<Race>();
         }
      }

      // Column header keys
      const string colKey_Number   = "Number";
      const string colKey_Name     = "Name";
      const string colKey_Club     = "Club";
      const string colKey_Country  = "Country";
      const string colKey_AgeClass = "AgeClass";
      const string colKey_DoB      = "DoB";
      const string colKey_Race     = "R_";

      private ParticipantsView Skaters { get; set; }

      /// <summary>
      /// The last used column definition
      /// </summary>
      private ColumnDefinition LastColumn { get; set; }

      /// <summary>
      /// Races on each starting date
      /// </summary>
      private SortedList<DateTime, RacesForDate> racesByDate = new SortedList<DateTime, RacesForDate>();

      public ParticipantsSummaryWorksheet(
         ExcelPackage          package,
         CompetitionInfo       competitionInfo,
         string                generated,
         string                name,
         ParticipantsView      skaters,
         IEnumerable<Race>      races )
         : base( package, competitionInfo, generated, name )
      {
         Skaters      = skaters;
         HaveClubs = skaters.HaveClubs;

         foreach (Race race in races)
         {
            if (IncludeRace( race.Type ))
            {
               // SortedList keeps the groups in date order, and every later loop walks
               // racesByDate.Values, so column order, header order and row cells all follow date
               // order.
               if (!racesByDate.ContainsKey( race.Date ))
               {
                  racesByDate[ race.Date ] = new RacesForDate( race.Date );
               }

               // Within a date, races keep the order in which they were passed in.
               racesByDate[ race.Date ].Races.Add( race );
            }
         }
      }

      /// <summary>
      /// Determine if races of this type should be included for the skaters (ladies or men)
      /// </summary>
      /// <param name="type">The race type</param>
      /// <returns>True if races of this type should be included</returns>
      private bool IncludeRace( Race.RaceType type )
      {
         switch (type)
         {
            // Any race type not listed below is left out of the sheet entirely.
            default:
               return false;

            case Race.RaceType.Ladies: return !Skaters.Male;
            case Race.RaceType.Men:    return  Skaters.Male;
            // Mixed races appear on both the ladies' and the men's sheet.
            case Race.RaceType.Mixed:  return  true;
         }
      }

      private string RaceKey( Race race )
      {
         // Column keys are unique per race Id, e.g. Id 7 gives "R_7"; the prefix keeps them apart
         // from the fixed keys like "Name".
         return colKey_Race + race.Id.ToString();
      }

      private Color RaceHeaderColor( Race race )
      {
         switch (race.Type)
         {
            case Race.RaceType.Ladies: return Color.LightSalmon;
            case Race.RaceType.Men:    return Color.SkyBlue;

            // Unknown types share the Mixed colour rather than failing.
            default:
            case Race.RaceType.Mixed:  return Color.LimeGreen;
         }
      }

      private string RaceHeaderText( Race race )
      {
         return Race.RaceTypeDescriptionsL[race.Type] + "\n" + 
                race.Distance.ToString() + (!String.IsNullOrWhiteSpace(race.Info) ? " " + race.Info : "");
      }

      public override void Write()
      {
         base.Write();

         Row += this.WriteHeader( Row );
         // Start one row above the first participant so the filter range includes the race header
         // row.
         int start = Row - 1;

         foreach (Participant skater in Skaters)
         {
            Row += this.WriteParticipant( Row, skater );
         }

         // LastColumn is set in DefineColumns, which must therefore run before Write; with no
         // races it falls back to the DoB column.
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
         var lang  = Language.GetInstance();
         int start = row;

         WriteCell  ( row, 1, Name );
         StyleCell  ( row, 1, new CellStyle( size: 14, bold: true ) );

         ++row;
         // A count of zero also takes the singular word, since only counts above one are tested.
         WriteCell  ( row, 1, Skaters.Count.ToString() + " " + (Skaters.Count > 1 ? lang["skaters"] : lang["skater"]) );

         // Write the row of dates over the race columns

         ++row;

         int colorIndex = 0;

         foreach (RacesForDate rc in racesByDate.Values)
         {
            // A date spanning a single column gets the short form (the second argument is true
            // when start and end positions are equal), e.g. start 7 and end 7.
            WriteCell( row, rc.ColumnStart, Vitesse.Lib.DateFormatter.DayAndMonth( rc.Date, (rc.ColumnEnd.Position - rc.ColumnStart.Position == 0) ) );

            // Alternating shades tell neighbouring date groups apart.
            StyleCell( row, rc.ColumnStart, new CellStyle( bold: true, background: (colorIndex++ % 2 == 0) ? Color.LightGray : Color.WhiteSmoke, 
                                                           borderBottom: ExcelBorderStyle.Hair,
                                                           horizontalAlignment: ExcelHorizontalAlignment.Center ) );

            // The date cell is merged across every race column of that date; a one-column group
            // merges a single cell.
            XLSWorksheet.Cells[row, rc.ColumnStart.Position, row, rc.ColumnEnd.Position].Merge = true;
         }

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

         foreach (RacesForDate rc in racesByDate.Values)
         {
            bool first = true;

            foreach (Race race in rc.Races)
            {
               WriteCell(row, Columns[ RaceKey( race ) ], RaceHeaderText( race ));
               
               CellStyle style = new CellStyle( bold: true, background: RaceHeaderColor( race ), wrapText: true );

               // A hair border on the left of each date's first race marks where a new date group
               // starts.
               if (first)
               {
                  style.BorderLeft = ExcelBorderStyle.Hair;
                  first            = false;
               }

               StyleCell( row, Columns[ RaceKey( race ) ], style );
            }
         }

         // Apply formatting to the header rows
         StyleRange( row - 1, 1, row, Columns[ colKey_DoB ].Position, new CellStyle( bold: true, background: Color.LightGray ) );

         // Doubles the header height so the two-line race text (type, then distance) stays visible
         // with wrapping.
         XLSWorksheet.Row( row ).Height *= 2;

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
         // Any "?" in the age class is dropped from the output.
         WriteCell( row, Columns[colKey_AgeClass], skater.AgeClass.Replace("?","") );
         WriteCell( row, Columns[colKey_DoB     ], Vitesse.Lib.DateFormatter.Date( skater.Info.DateOfBirth, shortMonth: false ) );

         foreach (RacesForDate rc in racesByDate.Values)
         {
            foreach (Race race in rc.Races)
            {
               // An "X" marks entered races; other race cells stay empty.
               if (race.Participants.Contains( skater.Id ))
               {
                  WriteCell( row, Columns[ RaceKey( race ) ], "X" );
               }
            }
         }

         return 1;
      }

      /// <summary>
      /// Define the columns
      /// </summary>
      protected override void DefineColumns()
      {
         base.DefineColumns();

         // Column positions are 1-based and assigned in order; the Club column only exists when
         // HaveClubs is set, so later positions shift by one without it.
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

         foreach (RacesForDate rc in racesByDate.Values)
         {
            foreach (Race race in rc.Races)
            {
               ColumnDefinition cd = new ColumnDefinition( c++, 10 );

               Columns.Add( RaceKey( race ), cd );

               // ColumnStart is only set on a date's first race; ColumnEnd moves on with each
               // race, ending at the last.
               if (rc.ColumnStart == null)
               {
                  rc.ColumnStart = cd;
               }

               rc.ColumnEnd = cd;
            }

            // After the loop this holds the end of the latest date group.
            this.LastColumn = rc.ColumnEnd;
         }

         if (this.LastColumn == null)
         {
            // No races, last column is the DoB column
            this.LastColumn = Columns[ colKey_DoB ];
         }
      }
   }
}
