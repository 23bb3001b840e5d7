/*
 * Supplies the shared data and helpers for the report and export tests: a built competition, fresh
 * temp output paths, and a PDF reader that recovers page text. The static constructor runs before
 * any member is used, so on non-Windows hosts the fonts are in place before a report is generated.
 * PdfText pairs each font resource name with that font's ToUnicode map. It then decodes the
 * two-byte codes of every string shown after a font is selected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using iTextSharp.text.pdf;
using Vitesse.Competition.Races;
using Vitesse.Competition.Races.MassStart;
using Vitesse.Competition.Races.PairsRace;
using Vitesse.Competition.Races.TeamRaces;
using Vitesse.Competition.Skaters;
using Vitesse.Data;
using Vitesse.Data.Skaters;

namespace Vitesse.Tests
{
    /// <summary>
    /// A competition for the report and export tests: women in a drawn 500m pairs race, men in a
    /// mass start, and two teams of men in a team pursuit; every skater has seed times, PRs and SBs.
    /// </summary>
    internal static class ReportFixture
    {
        /// <summary>
        /// PDF/Report.cs registers %SystemRoot%\Fonts\arial*.ttf. On Linux the backslashes are part
        /// of a file name, so SystemRoot is "dir/win" and the fonts are copied as "win\Fonts\…" into dir.
        /// </summary>
        static ReportFixture()
        {
            // On Windows the real fonts folder is used, so nothing is copied or redirected.
            if (Path.DirectorySeparatorChar == '\\')
                return;

            string dir = Path.Combine(Path.GetTempPath(), "vitesse-fonts");
            Directory.CreateDirectory(dir);
            // The second Path.Combine argument keeps its backslashes, so on Linux each copy is one
            // file literally named win\Fonts\arial.ttf and so on inside dir. Overwrite is on so
            // reruns reuse the folder.
            foreach (var (arial, dejavu) in new[] { ("arial", "DejaVuSans"), ("arialbd", "DejaVuSans-Bold"), ("ariali", "DejaVuSans-Oblique"), ("arialbi", "DejaVuSans-BoldOblique") })
                File.Copy("/usr/share/fonts/truetype/dejavu/" + dejavu + ".ttf", Path.Combine(dir, "win\\Fonts\\" + arial + ".ttf"), true);
            // Path.Combine(dir, "win") followed by the report's \Fonts\arial.ttf suffix gives
            // exactly the file names copied above.
            Environment.SetEnvironmentVariable("SystemRoot", Path.Combine(dir, "win"));
        }

        /// <summary>
        /// Three women come first, then four men, so Build numbers the women 1 to 3 and the men 4
        /// to 7. Empty clubs exercise the layout that shows the country alone.
        /// </summary>
        public static readonly (string Family, string Given, string Country, bool Male, string Club)[] Skaters =
        {
            ("Jansen", "Anna", "NED", false, "Thialf"),
            ("Østergaard", "Åse", "NOR", false, ""),
            ("Smith", "Kate", "USA", false, ""),
            ("de Vries", "Jan", "NED", true, "Thialf"),
            ("Müller", "Jürgen", "GER", true, "ESV Zürich"),
            ("Novak", "Petr", "CZE", true, ""),
            ("Kowalski", "Adam", "POL", true, ""),
        };

        /// <summary>
        /// The text shown on the pages, decoded through each font's ToUnicode map (the reports
        /// write Identity-H), and the raw page content.
        /// </summary>
        public static string PdfText(FileInfo file, out int pages, out string content)
        {
            var reader = new PdfReader(file.FullName);
            var text = new StringBuilder();
            var raw = new StringBuilder();
            pages = reader.NumberOfPages;
            for (int i = 1; i <= pages; i++)
            {
                var fonts = reader.GetPageN(i).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Font);
                // PdfName.ToString keeps the leading slash, which is cut so the keys match the
                // name tokens the content stream yields, e.g. /F1 becomes F1.
                var maps = fonts.Keys.ToDictionary(k => k.ToString().Substring(1), k => ToUnicode(fonts.GetAsDict(k)));
                byte[] bytes = reader.GetPageContent(i);
                // Latin-1 maps every byte to one char, so the raw content keeps operators such as
                // rg intact for the colour test.
                raw.Append(Encoding.Latin1.GetString(bytes));
                var tokens = new PrTokeniser(bytes);
                // Strings are decoded with the font selected most recently, so the content is
                // expected to select a font before its first string.
                Dictionary<int, char> map = null;
                while (tokens.NextToken())
                {
                    if (tokens.TokenType == PrTokeniser.TK_NAME && maps.ContainsKey(tokens.StringValue))
                        map = maps[tokens.StringValue];
                    else if (tokens.TokenType == PrTokeniser.TK_STRING)
                    {
                        string s = tokens.StringValue;
                        // Identity-H strings hold two-byte codes: chars 0x00 and 0x2A combine to
                        // 0x002A, which is looked up in the current map. An odd trailing byte is
                        // skipped.
                        for (int c = 0; c + 1 < s.Length; c += 2)
                            text.Append(map[s[c] << 8 | s[c + 1]]);
                        // Each shown string ends with a newline, which is why the tests match text
                        // such as "NAME\nNOR\n".
                        text.Append('\n');
                    }
                }
            }
            content = raw.ToString();
            return text.ToString();
        }

        private static Dictionary<int, char> ToUnicode(PdfDictionary font)
        {
            var stream = (PrStream)PdfReader.GetPdfObject(font.Get(PdfName.Tounicode));
            var cmap = Encoding.Latin1.GetString(PdfReader.GetStreamBytes(stream));
            // Only entries of the form <start> <end> <unicode> match, keyed by their start code. A
            // range over several codes yields its first code only, and two-value bfchar pairs
            // don't match.
            return Regex.Matches(cmap, "<([0-9a-fA-F]{4})> ?<[0-9a-fA-F]{4}> ?<([0-9a-fA-F]{4})>").ToDictionary(
                m => Convert.ToInt32(m.Groups[1].Value, 16), m => (char)Convert.ToInt32(m.Groups[2].Value, 16));
        }

        public static FileInfo OutFile(string extension)
        {
            // A new GUID per call keeps every output file distinct, so tests never read one
            // another's files.
            return new FileInfo(Path.Combine(Path.GetTempPath(), "vitesse-" + Guid.NewGuid().ToString("N") + extension));
        }

        /// <summary>
        /// moreWomen appends extra women after the seven listed skaters, named Skater / Number n
        /// with their own clubs, which lengthens the women's pairs race.
        /// </summary>
        public static Competition.Competition Build(int moreWomen = 0)
        {
            var competition = new Competition.Competition();
            competition.Name = "Winter Cup";

            // Ids start at 1 and follow list order, which the tests rely on: Jansen is 1 and de
            // Vries is 4.
            uint id = 1;
            foreach (var s in Skaters.Concat(Enumerable.Range(1, moreWomen).Select(n => (Family: "Skater", Given: "Number " + n, Country: "NED", Male: false, Club: "Club " + n))))
            {
                var info = new Participant.ParticipantInfo(s.Family, s.Given, "", s.Country, new DateTime(1990, 1, 1), club: s.Club);
                var participant = new Participant(competition.Participants, id, s.Male, info);
                // Times embed 10 + id so each skater differs: id 1 gets seed times 40,11 and
                // 1.50,11, PR 38,11 and SB 39,11.
                participant.SeedTimes.Add(new SkaterBest(RaceDistance.Metric500, "40," + (10 + id), "Calgary", new DateTime(2026, 11, 1), "World Cup"));
                participant.SeedTimes.Add(new SkaterBest(RaceDistance.Metric1500, "1.50," + (10 + id), "Calgary", new DateTime(2026, 11, 1), "World Cup"));
                participant.PRs.Add(new SkaterBest(RaceDistance.Metric500, "38," + (10 + id), "Salt Lake City", new DateTime(2025, 3, 1)));
                participant.SBs.Add(new SkaterBest(RaceDistance.Metric500, "39," + (10 + id), "Heerenveen", new DateTime(2026, 11, 15)));
                competition.Participants.Add(participant);
                id++;
            }

            var pairs = new PairsRace(competition, RaceDistance.Metric500, Race.RaceType.Ladies);
            competition.Races.Add(pairs);
            foreach (var p in competition.Participants.Ladies)
                pairs.Participants.Add(p);
            // Seed groups are created before the draw, which then places the three women into two
            // pairs.
            pairs.SeedGroups.AutoCreate();
            pairs.AutoDraw();

            var massStart = new MassStartRace(competition, RaceDistance.MassStart16, Race.RaceType.Men);
            competition.Races.Add(massStart);
            foreach (var p in competition.Participants.Men)
                massStart.Participants.Add(p);
            massStart.AutoDraw();

            var team = new TeamRace(competition, new RaceDistance(RaceDistance.DistanceCategory.TeamPursuit, 8), Race.RaceType.Men);
            competition.Races.Add(team);
            var men = competition.Participants.Men.ToList();
            for (uint t = 0; t < 2; t++)
            {
                var entry = new Team(team, t + 1);
                team.Teams.Add(entry);
                for (int i = 0; i < 2; i++)
                    entry.Skaters[i + 1].Skater = (TeamRaceParticipant)team.Participants.Add(men[(int)t * 2 + i]);
            }
            team.AutoDraw();

            return competition;
        }
    }
}
