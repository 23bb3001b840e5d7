/*
 * Builds a PDF of start lists, one section per race, for pairs, mass start and team races that
 * have at least one entry. Each race writes a header table, then a table whose layout depends on
 * the race kind; HaveClubs decides whether a club column is added. Pagination is done by hand.
 * Every writer adds a fixed row cost to the shared RowCount. Once RowCount reaches RowsPerPage
 * with entries still to come, the open table gets a continuation label and is added to the
 * document, and a fresh table with its own header starts on a new page.
 */
using Vitesse.Competition.Races;
using Vitesse.Competition.Races.MassStart;
using Vitesse.Competition.Races.PairsRace;
using Vitesse.Competition.Races.TeamRaces;
using Vitesse.Options;
using System;
using System.Collections.Generic;
using System.IO;
using iText = iTextSharp.text;
using iTextPdf = iTextSharp.text.pdf;

namespace Vitesse.Reports.PDF
{
	internal class StartListsReport : Report
	{
		/// <summary>
		/// Mass start positions are grouped in rows of this many. The first position of each group
		/// shows a row number, and a small gap follows the last.
		/// </summary>
		private const int MSSkatersPerRow = 6;		// number of mass start skaters per row in pdf report

		private List<Race> Races { get; set; } = new List<Race>();

		/// <summary>
		/// Keeps only races that have something to list. A race of any other type, or one with no
		/// pairs or start positions, is dropped; for example, a pairs race with zero pairs never
		/// reaches WriteRace.
		/// </summary>
		public StartListsReport(FileInfo outFile, CompetitionInfo competitionInfo, IEnumerable<Race> races) : base(outFile, competitionInfo, false, false)
		{
			foreach (Race r in races)
			{
				if ((r is PairsRace && ((PairsRace)r).Pairs.Count > 0)
					|| (r is MassStartRace && ((MassStartRace)r).StartPositions.Count > 0)
					|| (r is TeamRace && ((TeamRace)r).Pairs.Count > 0))
				{
					Races.Add(r);
				}
			}
		}

		public override void Generate()
		{
			// With no races left after filtering, base generation is skipped entirely.
			if (Races.Count > 0)
			{
				base.Generate();
			}
		}

		protected override void WriteReport()
		{
			// This flag is true only after the first race, so every race except
			// the first starts on a new page.
			bool reportHeader = false;
			foreach (Race r in Races)
			{
				if (reportHeader)
				{
					// NewPage(false, true) is used only between races; inside a race, tables break
					// with NewPage().
					NewPage(false, true);
				}
				WriteRace(r, false);
				reportHeader = true;
			}
		}

		// Write Pair and Team races
		private void WriteRace(Race race, bool newPage)
		{
			// HaveClubs is reset for every race, so the column count of that race's tables follows
			// its own participants rather than the previous race's.
			HaveClubs = race.Participants.HaveClubs;
			// SectionHeading is cleared while this race's header is written and set to the race
			// name only afterwards, before any of its tables.
			SectionHeading = null;

			if (newPage == true)
			{
				NewPage();
				newPage = false;
			}

			WriteRaceHeader(race);

			SectionHeading = race.Name;

			// race is being read with pairs
			if (race is PairsRace)
			{
				WritePairsRace((PairsRace)race);
			}
			else if (race is MassStartRace)
			{
				WriteMassStartRace((MassStartRace)race);
			}
			else
			{
				// The constructor keeps only pairs, mass start and team races, so anything
				// reaching this branch is a TeamRace.
				WriteTeamRace((TeamRace)race);
			}
		}

		private void WriteRaceHeader(Race race)
		{
			// Three equal columns: race name, revision stamp and date.
			iTextPdf.PdfPTable t = CreateTable(3, null, new float[] { 1f, 1f, 1f }, 100f, 10f, 5f);

			WriteTextCell(t, race.Name, GetFont(11f, (int)FontStyle.Bold), 1, 1, 0, 4, 0f, 0f, 0f, 0f, 2, SeparatorThinHeight, Color.Gray);
			Language l = Language.GetInstance();
			// Empty when the heats were never revised; otherwise a localized prefix followed by
			// the day, month and hour-minute of the revision.
			string heatsRevised = !race.HeatsRevisedTime.HasValue ? "" : l["rev"] + ": " + Lib.DateFormatter.DayAndMonth(race.HeatsRevisedTime.Value, true) + " " + Lib.DateFormatter.TimeHM(race.HeatsRevisedTime.Value);
			WriteTextCell(t, heatsRevised, GetFont(10f, (int)FontStyle.Normal, Color.Red), 1, 1, 1, 4, 0f, 0f, 0f, 0f, 2, SeparatorThinHeight, Color.Gray);
			WriteTextCell(t, Lib.DateFormatter.Date(race.Date), GetFont(10f, (int)FontStyle.Italic), 1, 1, 2, 4, 0f, 0f, 0f, 0f, 2, SeparatorThinHeight, Color.Gray);

			Document.Add(t);

			RowCount += RowsPerRaceHeader;
		}

		private void WritePairsRace(PairsRace race)
		{
			Language l = Language.GetInstance();

			bool newPage = false;

			iTextPdf.PdfPTable t = NewPairsTable();

			bool needsTableHeader = true;
			int countRemaining = race.Pairs.Count;
			// Counts quad second pairs written on the current table; it restarts at zero with each
			// new table.
			int pair2Count = 0;

			foreach (Pair p in race.Pairs)
			{
				// if this is pair 1, need room for a pair, continued label and NewPage heading
				if (p.Quad == Pair.QuadFlag.QuadPair1 && (RowCount + RowsPerPair) >= RowsPerPage)
				{
					// Example: with RowCount at 30, 30 + 2 reaches 32, so the break comes before
					// the quad's first pair and both quad pairs land on the same page.
					newPage = true;
				}

				if (newPage == true)
				{
					// The continuation label spans every column of the table being closed.
					WriteTextCell(t, l["cont"], GetFont(8f, (int)FontStyle.Italic), 1, HaveClubs ? 7 : 6, 2, 4, 0f, 0f, 0f, 0f, 0, 0f, null);
					Document.Add(t);
					NewPage();
					newPage = false;
					t = NewPairsTable();
					needsTableHeader = true;
					pair2Count = 0;
				}

				if (needsTableHeader == true)
				{
					WritePairsTableHeader(t);
					needsTableHeader = false;
				}

				WritePair(t, p);
				countRemaining--;

				if (p.Quad == Pair.QuadFlag.QuadPair2)
				{
					pair2Count++;
					// Every second quad second pair gives back one row, so two quads (four pairs
					// at 2 rows each) are charged 7 rows instead of 8.
					if ((pair2Count % 2) == 0)
						RowCount -= 1;

				}

				// Checked after the pair is written, so the break takes effect at the top of the
				// next iteration; countRemaining limits it to cases where another pair follows.
				if (RowCount >= RowsPerPage && countRemaining > 0)
				{
					newPage = true;
				}
			}

			// Adds the table still open, which holds the last or only page of pairs.
			Document.Add(t);
		}

		private iTextPdf.PdfPTable NewPairsTable()
		{
			if (this.HaveClubs)
			{
				// Columns: pair number, lane, race number, name, club, nationality, age; the
				// six-column form drops club.
				return CreateTable(7, null, new float[] { 1f, 0.75f, 1f, 7f, 1.6f, 1f, 1f }, 98f, 0f, 0f);
			}
			else
			{
				return CreateTable(6, null, new float[] { 1f, 0.75f, 1f, 7f, 1f, 1f }, 98f, 0f, 0f);
			}
		}

		private void WritePairsTableHeader(iTextPdf.PdfPTable t)
		{
			Language l = Language.GetInstance();
			iTextSharp.text.Font f = GetFont(10f, (int)FontStyle.Normal);

			WriteTextCell(t, l["pair"], f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 2, SeparatorThinHeight, null);
			WriteTextCell(t, l["lane"], f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 2, SeparatorThinHeight, null);
			WriteTextCell(t, l["num"], f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 2, SeparatorThinHeight, null);
			WriteTextCell(t, l["name"], f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 2, SeparatorThinHeight, null);
			if (this.HaveClubs)
			{
				WriteTextCell(t, l["org"], f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 2, SeparatorThinHeight, null);
			}
			WriteTextCell(t, l["nat"], f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 2, SeparatorThinHeight, null);
			WriteTextCell(t, l["age"], f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 2, SeparatorThinHeight, null);

			RowCount += RowsPerTableHeader;
		}

		private void WritePair(iTextPdf.PdfPTable t, Pair pair)
		{
			iTextSharp.text.Font f = GetFont(10f, (int)FontStyle.Normal);
			iTextSharp.text.Font lf = GetFont(10f, (int)FontStyle.Bold);
			// With color printing the outer lane cell sits on red or blue, so its label uses white
			// bold text; otherwise it uses the plain bold font.
			iTextSharp.text.Font lfc = PrintColor ? GetFont(10f, (int)FontStyle.Bold, Color.White) : lf;

			// The number cell is given a span of 2 so it sits beside both skater rows. With clubs,
			// the first row has 1 + 6 cells and the second row 6 cells, and both fill the 7
			// columns.
			WriteTextCell(t, pair.Number.ToString(), lf, 2, 1, 0, 4, 0f, 0f, 0f, 5f, 15, 0f, null);

			Tuple<string, string, string, string, string> skaterInfo = SkaterInfo(pair.InnerRacer.Skater);
			WriteTextCell(t, InnerLane(pair), lf, 1, 1, 1, 4, 0f, 0f, 0f, 5f, 15, 0f, null, InnerBackground(pair));
			WriteTextCell(t, skaterInfo.Item1, f, 1, 1, 0, 4, 10f, 0f, 0f, 5f, 3, 0f, null);
			WriteTextCell(t, skaterInfo.Item2, f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 3, 0f, null);
			if (this.HaveClubs)
			{
				WriteTextCell(t, skaterInfo.Item5, f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 3, 0f, null);
			}
			WriteTextCell(t, skaterInfo.Item3, f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 3, 0f, null);
			WriteTextCell(t, skaterInfo.Item4, f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 11, 0f, null);

			skaterInfo = SkaterInfo(pair.OuterRacer.Skater);
			WriteTextCell(t, OuterLane(pair), lfc, 1, 1, 1, 4, 0f, 0f, 0f, 5f, 15, 0f, null, OuterBackground(pair));
			WriteTextCell(t, skaterInfo.Item1, f, 1, 1, 0, 4, 10f, 0f, 0f, 5f, 3, 0f, null);
			WriteTextCell(t, skaterInfo.Item2, f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 3, 0f, null);
			if (this.HaveClubs)
			{
				WriteTextCell(t, skaterInfo.Item5, f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 3, 0f, null);
			}
			WriteTextCell(t, skaterInfo.Item3, f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 3, 0f, null);
			WriteTextCell(t, skaterInfo.Item4, f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 11, 0f, null);

			// First pairs of a quad get no trailing blank row, so each quad prints as one block
			// together with its second pair.
			if (pair.Quad != Pair.QuadFlag.QuadPair1)
			{
				WriteTextCell(t, " ", f, 1, HaveClubs ? 7 : 6, 0, 4, 0f, 0f, 0f, 0f, 0); // blank line
			}

			// Each pair costs two rows whether or not the blank row was written.
			RowCount += RowsPerPair;
		}

		private string InnerLane(Pair pair)
		{
			Language l = Language.GetInstance();
			switch (pair.Quad)
			{
				case Pair.QuadFlag.QuadPair1:
					return l["W"]; // White lane
				case Pair.QuadFlag.QuadPair2:
					return l["Y"]; // Yellow lane
				default:
					return l["I"]; // Inner
			}
		}

		private string OuterLane(Pair pair)
		{
			Language l = Language.GetInstance();
			switch (pair.Quad)
			{
				case Pair.QuadFlag.QuadPair1:
					return l["R"]; // Red lane
				case Pair.QuadFlag.QuadPair2:
					return l["B"]; // Blue lane
				default:
					return l["O"]; // Outer
			}
		}

		private iText.BaseColor InnerBackground(Pair pair)
		{
			// Without color printing both lane cells stay white, and only the lane letter tells
			// them apart.
			if (PrintColor)
			{
				switch (pair.Quad)
				{
					case Pair.QuadFlag.QuadPair2:
						return Color.PairYellow;
					default:
						return Color.White;
				}
			}
			else
			{
				return Color.White;
			}
		}

		private iText.BaseColor OuterBackground(Pair pair)
		{
			if (PrintColor)
			{
				switch (pair.Quad)
				{
					case Pair.QuadFlag.QuadPair2:
						return Color.PairBlue;
					default:
						// Outer lanes of ordinary pairs and of quad first pairs share red.
						return Color.PairRed;
				}
			}
			else
			{
				return Color.White;
			}

		}

		private Tuple<string, string, string, string, string> SkaterInfo(RaceParticipant skater)
		{
			// A missing skater yields five empty strings, so the row still gets all its cells and
			// the table columns stay aligned.
			if (skater == null)
			{
				return new Tuple<string, string, string, string, string>("", "", "", "", "");
			}
			// Order: race number, name, country, age class with question marks removed, club.
			// Callers print club (Item5) before country (Item3) to match the header order.
			return new Tuple<string, string, string, string, string>(skater.Participant.RaceNumber.ToString(), skater.Participant.Info.Name, skater.Participant.Info.Country, skater.Participant.AgeClass.Replace("?", ""), skater.Participant.Info.Club);
		}

		// Write MassStart race
		private void WriteMassStartRace(MassStartRace race)
		{
			Language l = Language.GetInstance();

			bool newPage = false;

			iTextSharp.text.Font fc = GetFont(8f, (int)FontStyle.Italic);

			// 4-point font for the thin spacer row between groups of MSSkatersPerRow.
			iTextSharp.text.Font fb = GetFont(4f, (int)FontStyle.Normal);

			iTextPdf.PdfPTable t = NewMassStartTable();

			bool needsTableHeader = true;
			int countRemaining = race.StartPositions.Count;
			int skaterCount = 0;

			foreach (StartPosition p in race.StartPositions)
			{
				if (newPage == true)
				{
					WriteTextCell(t, l["cont"], fc, 1, 8, 2, 4, 0f, 0f, 0f, 0f, 0, 0f, null);
					Document.Add(t);
					NewPage();
					newPage = false;
					t = NewMassStartTable();
					needsTableHeader = true;
					skaterCount = 0;
				}

				if (needsTableHeader == true)
				{
					WriteMassStartTableHeader(t);
					needsTableHeader = false;
				}

				WritePosition(t, p);
				countRemaining--;

				// Uses the position number, not the loop count: a spacer row follows positions 6,
				// 12, 18 and so on.
				if ((p.Number % MSSkatersPerRow) == 0)
				{
					WriteTextCell(t, " ", fb, 1, 8, 0, 4, 0f, 0f, 0f, 0f, 0); // small blank line
				}

				skaterCount += 1;
				// Every fourth position written on the page gives back one row, so four positions
				// cost 3 rows; skaterCount restarts on each new page.
				if ((skaterCount % 4) == 0)
				{
					RowCount -= 1;
				}

				if (RowCount >= RowsPerPage && countRemaining > 0)
				{
					newPage = true;
				}
			}

			Document.Add(t);
		}

		private iTextPdf.PdfPTable NewMassStartTable()
		{
			if (this.HaveClubs)
			{
				// Columns: row number, position, helmet, race number, name, club, nationality,
				// age; without clubs the club column is dropped.
				return CreateTable(8, null, new float[] { 0.4f, 1.2f, 1f, 1f, 6.5f, 1.8f, 1f, 1f }, 98f, 0f, 0f);
			}
			else
			{
				return CreateTable(7, null, new float[] { 0.4f, 1f, 1f, 1f, 7f, 1f, 1f }, 98f, 0f, 0f);
			}

		}

		private void WriteMassStartTableHeader(iTextPdf.PdfPTable t)
		{
			Language l = Language.GetInstance();
			iTextSharp.text.Font f = GetFont(10f, (int)FontStyle.Normal);

			// Blank, borderless cell over the row-number column.
			WriteTextCell(t, "", f, 1, 1, 0, 4, 0f, 0f, 0f, 0f, 0, 0f, null);
			WriteTextCell(t, l["pos"], f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 2, SeparatorThinHeight, null);
			WriteTextCell(t, l["helm"], f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 2, SeparatorThinHeight, null);
			WriteTextCell(t, l["num"], f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 2, SeparatorThinHeight, null);
			WriteTextCell(t, l["name"], f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 2, SeparatorThinHeight, null);
			if (this.HaveClubs)
			{
				WriteTextCell(t, l["org"], f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 2, SeparatorThinHeight, null);
			}
			WriteTextCell(t, l["nat"], f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 2, SeparatorThinHeight, null);
			WriteTextCell(t, l["age"], f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 2, SeparatorThinHeight, null);

			RowCount += RowsPerTableHeader;
		}

		private void WritePosition(iTextPdf.PdfPTable t, StartPosition position)
		{
			iTextSharp.text.Font fc = GetFont(10f, (int)FontStyle.Normal);
			iTextSharp.text.Font fl = GetFont(10f, (int)FontStyle.Bold);
			iTextSharp.text.Font fr = GetFont(8f, (int)FontStyle.Italic);

			// Positions 1, 7 and 13 start a row and show its number; with integer division 1/6+1 =
			// 1, 7/6+1 = 2 and 13/6+1 = 3.
			if ((position.Number % MSSkatersPerRow) == 1) // MSSkatersPerRow skater per row
			{
				WriteTextCell(t, ((position.Number / MSSkatersPerRow) + 1).ToString(), fr, 1, 1, 0, 4, 0f, 0f, 0f, 0f, 0, 0f, null);
			}
			else
			{
				WriteTextCell(t, "", fr, 1, 1, 0, 4, 0f, 0f, 0f, 0f, 0, 0f, null);	// Fill in cell to maintain table format
			}
			WriteTextCell(t, position.Number.ToString(), fl, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 15, 0f, null);
			WriteTextCell(t, position.Racer.Helmet.ToString(), fl, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 15, 0f, null);

			Tuple<string, string, string, string, string> skaterInfo = SkaterInfo(position.Racer.Skater);
			WriteTextCell(t, skaterInfo.Item1, fc, 1, 1, 0, 4, 10f, 0f, 0f, 5f, 3, 0f, null);
			WriteTextCell(t, skaterInfo.Item2, fc, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 3, 0f, null);
			if (this.HaveClubs)
			{
				WriteTextCell(t, skaterInfo.Item5, fc, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 3, 0f, null);
			}
			WriteTextCell(t, skaterInfo.Item3, fc, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 3, 0f, null);
			WriteTextCell(t, skaterInfo.Item4, fc, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 11, 0f, null);

			RowCount += RowsPerPosition;
		}

		// Write Team race
		private void WriteTeamRace(TeamRace race)
		{
			Language l = Language.GetInstance();

			bool newPage = false;

			iTextPdf.PdfPTable t = NewTeamPairsTable();

			bool needsTableHeader = true;
			int countRemaining = race.Pairs.Count;

			foreach (TeamPair pair in race.Pairs)
			{
				if (newPage == true)
				{
					// The continuation label spans all 11 columns of the team table.
					WriteTextCell(t, l["cont"], GetFont(8f, (int)FontStyle.Italic), 1, 11, 2, 4, 0f, 0f, 0f, 0f, 0, 0f, null);
					Document.Add(t);
					NewPage();
					newPage = false;
					t = NewTeamPairsTable();
					needsTableHeader = true;
					RowCount -= RowsPerTeamPair;
				}

				if (needsTableHeader == true)
				{
					WriteTeamPairsTableHeader(t);
					needsTableHeader = false;
				}

				WriteTeamPair(t, pair);
				countRemaining--;

				if (RowCount >= RowsPerPage && countRemaining > 0)
				{
					newPage = true;
				}
			}

			Document.Add(t);
		}

		private iTextPdf.PdfPTable NewTeamPairsTable()
		{
			// Pair number, then five columns per team: position color, race number, name, country,
			// age.
			return CreateTable(11, null, new float[] { 1.2f, 1.2f, 0.75f, 6f, 1f, 1f, 1.2f, 0.75f, 6f, 1f, 1f }, 98f, 0f, 0f);
		}

		private void WriteTeamPairsTableHeader(iTextPdf.PdfPTable t)
		{
			Language l = Language.GetInstance();
			iTextSharp.text.Font f = GetFont(10f, (int)FontStyle.Normal);

			WriteTextCell(t, l["pair"], f, 1, 1, 0, 4, 0f, 0f, 0f, 0f, 0);
			// Each of the two side labels spans one team's five columns, giving 1 + 5 + 5 = 11
			// cells.
			WriteTextCell(t, l["fs"], f, 1, 5, 1, 4, 0f, 0f, 0f, 5f, 0);
			WriteTextCell(t, l["xs"], f, 1, 5, 1, 4, 0f, 0f, 0f, 5f, 0);

			RowCount += RowsPerTableHeader;
		}

		private void WriteTeamPair(iTextPdf.PdfPTable t, TeamPair pair)
		{
			iTextSharp.text.Font f = GetFont(10f, (int)FontStyle.Bold);

			// The pair number spans 5 rows: the team row plus four skater rows. Row 1 has 1 + 2 ×
			// (1 + a span of 4) columns; rows 2 to 5 have 2 × 5 cells each, and the spanned number
			// fills the eleventh column.
			WriteTextCell(t, pair.Number.ToString(), f, 5, 1, 0, 4, 0f, 0f, 0f, 5f, 15, 0f, null);

			WriteTeam(t, pair.FinishingRacer.Team);
			WriteTeam(t, pair.CrossingRacer.Team);

			// Positions 1 to 4 map to the white, red, yellow and blue formats; Skaters is indexed
			// from 1 here.
			for (int i = 1; i <= 4; i++)
			{
				Tuple<string, iText.BaseColor, bool> teamPosition = TeamPositionFormat(i);

				if (pair.FinishingRacer.Team != null)
				{
					// last marks the fourth skater row, whose cells get a non-zero border value
					// that closes the team block.
					WriteTeamSkater(t, teamPosition, pair.FinishingRacer.Team.Skaters[i].Skater, last: (i == 4) ? true : false);
				}
				else 
				{
					// A missing team still writes five blank cells per position, so both halves of
					// every row keep their columns.
					WriteTeamSkater(t, TeamPositionFormat(0), null, last: (i == 4) ? true : false);
				}

				if (pair.CrossingRacer.Team != null)
				{
					WriteTeamSkater(t, teamPosition, pair.CrossingRacer.Team.Skaters[i].Skater, last: (i == 4) ? true : false);
				}
				else
				{
					WriteTeamSkater(t, TeamPositionFormat(0), null, last: (i == 4) ? true : false);
				}
			}
			// Spacer row across all 11 columns separates team pairs.
			WriteTextCell(t, " ", GetFont(10f, (int)FontStyle.Normal), 1, 11, 0, 4, 0f, 0f, 0f, 0f, 0); // empty cell

			// Each team pair is charged a flat RowsPerTeamPair, however many table rows it wrote.
			RowCount += RowsPerTeamPair;
		}

		private void WriteTeam(iTextPdf.PdfPTable t, Team team)
		{
			iTextSharp.text.Font f = GetFont(10f, (int)FontStyle.Bold);

			Tuple<string, string> teamInfo = TeamInfo(team);

			WriteTextCell(t, teamInfo.Item1, f, 1, 1, 0, 4, 0f, 0f, 0f, 5f, 5, 0f, null);
			WriteTextCell(t, teamInfo.Item2, f, 1, 4, 0, 4, 0f, 0f, 0f, 5f, 9, 0f, null);
		}

		private void WriteTeamSkater(iTextPdf.PdfPTable t, Tuple<string, iText.BaseColor, bool> positionFormat, RaceParticipant skater, bool last = false)
		{			
			if( skater == null)
			{
				// An empty slot loses its color too, so a missing skater shows a blank white
				// position cell.
				positionFormat = TeamPositionFormat(0);
			}

			iTextSharp.text.Font f = GetFont(8f, (int)FontStyle.Normal);
			// White text is used only where TeamPositionFormat flagged a red or blue background
			// under color printing.
			iTextSharp.text.Font fc = (PrintColor && positionFormat.Item3) ? GetFont(8f, (int)FontStyle.Normal, Color.White) : f;

			string position = positionFormat.Item1;
			int border = last ? 2 : 0;
			float padBottom = 3.0F;

			Tuple<string, string, string, string, string> skaterInfo = SkaterInfo(skater);

			WriteTextCell(t, position, fc, 1, 1, 1, 4, 0f, 0f, 0f, padBottom, border, 0f, null, positionFormat.Item2);
			WriteTextCell(t, skaterInfo.Item1, f, 1, 1, 0, 4, 0f, 0f, 0f, padBottom, border, 0f, null);
			WriteTextCell(t, skaterInfo.Item2, f, 1, 1, 0, 4, 0f, 0f, 0f, padBottom, border, 0f, null);
			WriteTextCell(t, skaterInfo.Item3, f, 1, 1, 0, 4, 0f, 0f, 0f, padBottom, border, 0f, null);
			// The last cell adds 8 to the border flags, iText's value for a right edge, closing
			// each team's block on the right.
			WriteTextCell(t, skaterInfo.Item4, f, 1, 1, 0, 4, 0f, 0f, 0f, padBottom, border | 8);
		}

		private Tuple<string, string> TeamInfo(Team team)
		{
			return team != null ? new Tuple<string, string>(team.Number.ToString(), team.Name) : new Tuple<string, string>("", "");
		}

		private Tuple<string, iText.BaseColor, bool> TeamPositionFormat(int position)
		{
			Language l = Language.GetInstance();

			string text = " ";
			iText.BaseColor c = Color.White;
			bool bold = false;
			// Position 0, used for missing teams and skaters, falls to the default: a single space
			// on white with the flag left false.
			switch (position)
			{
				case 1:
					text = l["white"];
					break;
				case 2:
					text = l["red"];
					if (PrintColor)
					{
						c = Color.PairRed;
						// The flag stored in bold tells WriteTeamSkater to use white text; it is
						// set only for the red and blue backgrounds.
						bold = true;
					}
					break;
				case 3:
					text = l["yellow"];
					if (PrintColor)
					{
						c = Color.PairYellow;
					}
					break;
				case 4:
					text = l["blue"];
					if (PrintColor)
					{
						c = Color.PairBlue;
						bold = true;
					}
					break;
				default:
					break;
			}

			return new Tuple<string, iText.BaseColor, bool>(text, c, bold);
		}

		protected override int RowsPerPage
		{
			get
			{
				// Row budget per page; every RowCount charge in this class is counted in these
				// units.
				return 32;
			}
		}

		protected int RowsPerPair
		{
			get
			{
				return 2;
			}
		}

		protected int RowsPerPosition
		{
			get
			{
				return 1;
			}
		}

		protected int RowsPerTeamPair
		{
			get
			{
				return 4;
			}
		}

		protected override int RowsPerReportHeader
		{
			get { return 4; }
		}

		protected override int RowsPerPageHeader
		{
			get { return 3; }
		}

		/// <summary>
		/// Charged by WriteRaceHeader once per race.
		/// </summary>
		private int RowsPerRaceHeader
		{
			get { return 2; }
		}

		private int RowsPerTableHeader
		{
			get { return 1; }
		}
	}
}
