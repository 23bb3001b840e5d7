/*
 * Exercises the competition model through its public classes: saving and reading a competition
 * back, race numbers, pasted imports, drawing pairs, mass starts and team races, age classes,
 * refusing faulty JSON, and import-format column rules. Each test builds a fresh competition with
 * NewCompetition and Enter, which looks skaters up by id in the shared SkaterList. Ids, PairIds
 * and the local string builders flatten groups, pairs and start positions into text, so a whole
 * layout is checked by one assertion. ImportFormats, AgeClass and Preferences are also
 * process-wide, so the age-class test puts the default rules back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Vitesse.Competition;
using Vitesse.Competition.Races;
using Vitesse.Competition.Races.MassStart;
using Vitesse.Competition.Races.PairsRace;
using Vitesse.Competition.Races.TeamRaces;
using Vitesse.Competition.Skaters;
using Vitesse.Data;
using Vitesse.Data.Skaters;
using Vitesse.Data.Tracks;
using Vitesse.Json;
using Vitesse.Lib;
using Xunit;

namespace Vitesse.Tests
{
    /// <summary>
    /// The core jobs through the program's own classes: competition file, race numbers, import,
    /// pairs, mass start and team races, age classes. The lists and preferences are singletons,
    /// so these tests run in one collection.
    /// </summary>
    [Collection("Core")]
    public class CoreTests
    {
        /// <summary>
        /// Gives every test the same two-day competition; the age-class test moves StartDate
        /// because the class it reads depends on it.
        /// </summary>
        static Competition.Competition NewCompetition()
        {
            var c = new Competition.Competition();
            c.StartDate = new DateTime(2026, 1, 10);
            c.EndDate = new DateTime(2026, 1, 11);
            return c;
        }

        /// <summary>
        /// Wraps the listed skater with id, registers it in the competition and returns it. A
        /// number of 0 lets the list pick one, as the race-number test shows. A seed time is added
        /// only when seed is given, at distance, which is 500 by default.
        /// </summary>
        static Participant Enter(Competition.Competition c, uint id, uint number = 0, string seed = null, ushort distance = 500)
        {
            var p = new Participant(c.Participants, SkaterList.GetInstance()[id], null, number);
            if (seed != null)
                p.SeedTimes.Add(new SkaterBest(distance, seed));
            c.Participants.Add(p);
            return p;
        }

        /// <summary>
        /// Keeps the order it is given, so group membership and draw order are compared as they
        /// stand.
        /// </summary>
        static string Ids(System.Collections.Generic.IEnumerable<RaceParticipant> skaters)
            => string.Join(",", skaters.Select(s => s.Participant.Id));

        /// <summary>
        /// Drops empty lanes (null) and sorts by id, so lane order doesn't matter: lanes 1004 and
        /// 1001 give "1001,1004". It also compares whole races as sets of skaters.
        /// </summary>
        static string PairIds(params RaceParticipant[] skaters)
            => Ids(skaters.Where(s => s != null).OrderBy(s => s.Participant.Id));

        [Fact]
        public void SavedCompetitionReadsBackWhole()
        {
            // Fills in each kind of data the file holds, writes it, then compares the copy that is
            // read back field by field.
            var c = NewCompetition();
            c.Name = "Winter Cup";
            c.Track = new CompetitionTrack(TrackList.GetInstance()[9], null, "Olympic Oval");
            c.SeedTimesConfig.StartDate = new DateTime(2025, 9, 1);
            c.SeedTimesConfig.EndDate = new DateTime(2026, 1, 5);
            c.SeedTimesConfig.ISU = true;
            var anna = Enter(c, 1001, 7, "40,12");
            anna.Info.Club = "Thialf";
            anna.Info.GivenName = "Annie";
            var carla = Enter(c, 1002, 0, "42,50");
            // This skater is not in the skater list: the id comes from NewSkaterIdAlloc and the
            // details from ParticipantInfo, so the file alone must carry them.
            var ria = new Participant(c.Participants, c.Participants.NewSkaterIdAlloc(), false,
                new Participant.ParticipantInfo("Kok", "Ria", "Jr", "NED", new DateTime(2000, 2, 3), club: "Jaap Eden"));
            ria.SeedTimes.Add(new SkaterBest(500, "43,00"));
            c.Participants.Add(ria);

            var group = new RaceGroup(c, 0, "Day 1");
            c.RaceGroups.Add(group);
            var race = new PairsRace(c, RaceDistance.Metric500, Race.RaceType.Ladies, null, "A", 0, group, PairDrawMethod.Ordered);
            c.Races.Add(race);
            foreach (var p in new[] { anna, carla, ria })
                race.Participants.Add(p);
            race.SeedGroups.AutoConfig.Size = 2;
            race.SeedGroups.AutoCreate();
            race.AutoDraw();
            // Pairs are addressed by their number, so Pairs[2] is the second pair, which
            // ToggleQuads has just made part of a quad.
            race.Pairs.ToggleQuads(1, 2);
            race.Pairs[2].OuterRacer.Time.TimeStr = "40,50";

            var ms = new MassStartRace(c, new RaceDistance(RaceDistance.DistanceCategory.MassStart, 16), Race.RaceType.Mixed,
                null, "", 0, null, MassStartDrawMethod.Random, RaceDistance.Metric1000, 31);
            c.Races.Add(ms);
            foreach (var p in new[] { anna, carla, ria })
                ms.Participants.Add(p);
            ms.AutoDraw();
            // The DNF flag on a start position checks that racer flags survive the round trip.
            ms.StartPositions[2].Racer.Flag = Racer.Flags.DNF;
            // Tr compares Teams.NumberStart, so whatever numbering base this race sets must be
            // read back too.
            var tr = new TeamRace(c, new RaceDistance(RaceDistance.DistanceCategory.TeamSprint, 3), Race.RaceType.Ladies, null, "", 0, null, 5);
            c.Races.Add(tr);
            for (int n = 0; n < 3; n++)
                tr.Teams.Add(new Team(tr, tr.Teams.NumberAssign(0), "T" + n));
            // Participants.Add returns the race's own participant, cast here so it can fill a
            // team's skater slot.
            tr.Teams[6].Skaters[2].Skater = (TeamRaceParticipant)tr.Participants.Add(carla);
            tr.AutoDraw();
            tr.Pairs[2].CrossingRacer.Time.TimeStr = "1.20,00";

            // The reader gets a new stream over the written bytes, so it starts at position 0 and
            // shares nothing with the writer.
            var file = new MemoryStream();
            new CompetitionWriter(file).Write(c);
            var r = new CompetitionReader(new MemoryStream(file.ToArray())).Read();

            Assert.Equal(("Winter Cup", c.StartDate, c.EndDate), (r.Name, r.StartDate, r.EndDate));
            // Track 9 in the shared TrackList supplies the location; the venue is the string
            // passed in.
            Assert.Equal(((ushort)9, "Calgary", "Olympic Oval"), (r.Track.Id, r.Track.Location, r.Track.Venue));
            // Source is never set before this point, and with a start and end date given it reads
            // back as DateRange.
            Assert.Equal((SeedTimesConfig.TimeSource.DateRange, new DateTime(2025, 9, 1), new DateTime(2026, 1, 5), true),
                (r.SeedTimesConfig.Source, r.SeedTimesConfig.StartDate, r.SeedTimesConfig.EndDate, r.SeedTimesConfig.ISU));
            // One line per skater, holding the name as formatted, the club and the 500 m seed.
            // Both sides are sorted, so the order in which participants are read is not compared.
            string Skater(Participant p) => $"{p.Id} {p.RaceNumber} {p.Male} {p.Info.Name} {p.Info.Club} {p.IOC} {p.DateOfBirth:d} {p.SeedTimes[RaceDistance.Metric500].Time}";
            Assert.Equal(c.Participants.Select(Skater).OrderBy(s => s), r.Participants.Select(Skater).OrderBy(s => s));
            // The changed given name and club of a listed skater must survive, not be replaced
            // from the list.
            Assert.Contains("DE VRIES Annie Thialf", string.Join("|", r.Participants.Select(Skater)));
            // The unlisted skater's suffix shows in brackets after the given name.
            Assert.Contains("KOK Ria (Jr) Jaap Eden", string.Join("|", r.Participants.Select(Skater)));

            // Covers the draw settings, each seed group with its AutoCreated mark, and each pair's
            // number, quad state, lane ids and outer time.
            string Draw(PairsRace pr) => $"{pr.Name} {pr.Date:d} {pr.DrawMethod} {pr.FillPairs} / "
                + string.Join("|", pr.SeedGroups.Select(g => $"{g.Name} {g.AutoCreated}: {Ids(g.Skaters)}")) + " / "
                + string.Join("|", pr.Pairs.Select(p => $"{p.Number} {p.Quad} {p.InnerRacer.Skater?.Participant.Id} {p.OuterRacer.Skater?.Participant.Id} {p.OuterRacer.Time}"));
            Assert.Equal(Draw(race), Draw(r.Races.OfType<PairsRace>().Single()));
            // The group is stored by reference, so the read race must point to a group named as
            // written.
            Assert.Equal("Day 1", r.Races.First().Group.Name);
            string Ms(MassStartRace m) => $"{m.Name} {m.DrawMethod} {m.SeedDistance} {m.HelmetFirst} / "
                + string.Join("|", m.StartPositions.Select(p => $"{p.Number} {p.Racer.Helmet} {p.Racer.Skater.Participant.Id} {p.Racer.Flag}"));
            Assert.Equal(Ms(ms), Ms(r.Races.OfType<MassStartRace>().Single()));
            string Tr(TeamRace t) => $"{t.Name} {t.Teams.NumberStart} / "
                + string.Join("|", t.Teams.Select(x => x.DisplayName + ":" + string.Join(",", x.Skaters.Select(k => k.Skater?.Participant.Id)))) + " / "
                + string.Join("|", t.Pairs.Select(p => $"{p.Number} {p.FinishingRacer.Team?.Number} {p.CrossingRacer.Team?.Number} {p.CrossingRacer.Time}"));
            Assert.Equal(Tr(tr), Tr(r.Races.OfType<TeamRace>().Single()));

            // Seed times taken from the personal bests read back as such.
            c.SeedTimesConfig.Source = SeedTimesConfig.TimeSource.PB;
            // The PB source is checked only through JsonCompetition, on the same competition after
            // the stream round trip.
            Assert.Equal(SeedTimesConfig.TimeSource.PB, JsonCompetition.FromJson(JsonCompetition.ToJson(c)).SeedTimesConfig.Source);
        }

        [Fact]
        public void RaceNumbersAreGivenRenumberedAndClashesKept()
        {
            // Numbers given for 0 start at 1 for these three and at 101 for skater 2001, so a
            // separate range applies to that skater.
            var c = NewCompetition();
            var smithCan = Enter(c, 1003);
            var anna = Enter(c, 1001);
            var carla = Enter(c, 1002);
            var piet = Enter(c, 2001);
            // Number 2 is asked for although it is already held; the entry is kept rather than
            // refused.
            var smithUsa = Enter(c, 1004, 2);
            Assert.Equal(new uint[] { 1, 2, 3, 101, 4 }, new[] { smithCan, anna, carla, piet, smithUsa }.Select(p => p.RaceNumber));
            // The clash is listed under number 2 against the later entry only, not against the
            // skater who held 2 first.
            var clash = c.Participants.DuplicateNumbers.Single();
            Assert.Equal((2u, smithUsa), (clash.Key, clash.Value.Participants.Single()));

            // Renumbering the women gives them the numbers from the start again, in name order.
            c.Participants.RaceNumbers.ResetLadies();
            Assert.Equal(new uint[] { 1, 2, 3, 4 }, new[] { carla, anna, smithCan, smithUsa }.Select(p => p.RaceNumber));
            // Renumbering the ladies leaves the 101 entry alone.
            Assert.Equal(101u, piet.RaceNumber);
            // ByNumber looks up the current number, so it finds the skater who moved to 2.
            Assert.Same(anna, c.Participants.ByNumber(2));

            c.Participants.Remove(smithUsa);
            // Removing the clashing entry clears the record.
            Assert.True(c.Participants.DuplicateNumbers.IsEmpty);
        }

        [Fact]
        public void PastedParticipantsAreMatchedAndImported()
        {
            var c = NewCompetition();
            Enter(c, 1002, 5);
            // Semicolon-separated rows, '#' comment lines, and five columns in this order: number,
            // name, country, age class and club.
            var format = new ImportFormat("numbered") { Separator = ';', CommentChars = "#" };
            foreach (var type in new[] { ImportFormat.ColumnType.RaceNumber, ImportFormat.ColumnType.Name, ImportFormat.ColumnType.IOC,
                                         ImportFormat.ColumnType.AgeClass, ImportFormat.ColumnType.Club })
                format.ColumnAdd(new ImportFormat.ColumnInfo(type));
            // The import uses the format set on the shared ImportFormats instance; Separator is
            // changed later on this same object and affects the next paste.
            ImportFormats.GetInstance().ParticipantsFormat = format;
            var import = new ImportedParticipants(c);

            import.Paste("# entries\r\n5;de Vries Anna;NED;LSA;Thialf\r\n6;Smith Beth;USA;L;\n\n7;Nobody Here;NED;LSA;\n105;Jansen Piet;NED;MSA;\n");
            Assert.Equal((4, 3), (import.Count, import.MatchedCount));
            // A tab-separated row whose first column is blank is skipped.
            format.Separator = '\t';
            import.Paste("\tBrown Tom\tCAN\tMSA\t\n");
            // The skipped row leaves the count at 4.
            Assert.Equal(4, import.Count);
            import.DoImport();

            // After DoImport only the unmatched row is left in the import.
            Assert.Equal("Nobody Here", import.Single().Name);
            Assert.True(import.UnmatchedPresent);
            string Entry(Participant p) => $"{p.Id} {p.RaceNumber} {p.Info.Club}";
            // A row whose number is taken comes in after the others and keeps the clash on record.
            Assert.Equal(new[] { "1001 7 Thialf", "1002 5 ", "1004 6 ", "2001 105 " }, c.Participants.Select(Entry).OrderBy(s => s));
            var clash = c.Participants.DuplicateNumbers.Single();
            // The refused number 5 stays listed against skater 1001.
            Assert.Equal((5u, 1001u), (clash.Key, clash.Value.Participants.Single().Id));
            // A row narrowed to one skater by country or by age class leaves a skater that another
            // row already holds to that row.
            var again = new ImportedParticipants(NewCompetition());
            // Each name appears in two rows with the same country and age class. The second row
            // finds its only candidate already held, so 4 rows give 2 matches.
            again.Paste("1\tSmith Beth\tUSA\tL\t\n2\tSmith Beth\tUSA\tL\t\n3\tKok Dora\tNED\tL\t\n4\tKok Dora\tNED\tL\t\n");
            Assert.Equal((4, 2), (again.Count, again.MatchedCount));
        }

        [Fact]
        public void PairsRaceBuildsSeedGroupsAndDrawsPairs()
        {
            var c = NewCompetition();
            // Uses the default arguments, so no group, date or draw method is set here.
            var race = new PairsRace(c, RaceDistance.Metric500, Race.RaceType.Ladies);
            c.Races.Add(race);
            // Groups by count of a race with no skaters yet: none.
            race.SeedGroups.AutoConfig.Method = SeedGroupsAutoConfig.AutoMethod.Count;
            // Both methods are tried; with no skaters, grouping by count gives nothing.
            race.SeedGroups.AutoCreate();
            Assert.Empty(race.SeedGroups);
            race.SeedGroups.AutoConfig.Method = SeedGroupsAutoConfig.AutoMethod.Size;
            // Seven skaters, 1001 to 1007; 1007 has no seed time.
            string[] seeds = { "41,00", "39,50", "40,20", "42,10", "38,90", "40,80", null };
            for (uint i = 0; i < seeds.Length; i++)
                race.Participants.Add(Enter(c, 1001 + i, 0, seeds[i]));
            string Groups() => string.Join("|", race.SeedGroups.Select(g => Ids(g.Skaters)));
            string Draw() => string.Join("|", race.Pairs.Select(p => $"{p.Number}{p.Quad}:{PairIds(p.InnerRacer.Skater, p.OuterRacer.Skater)}"));

            // By size: the unseeded alone first, then slowest first with the short group leading;
            // the draw fills pairs across the groups.
            race.SeedGroups.AutoConfig.Size = 4;
            race.SeedGroups.AutoCreate();
            // Slowest first: 1004 (42,10), 1001 (41,00), 1006 (40,80), 1003 (40,20), 1002 (39,50),
            // 1005 (38,90). With size 4, these six split into 2 and 4, after 1007 alone.
            Assert.Equal("1007|1004,1001|1006,1003,1002,1005", Groups());
            race.AutoDraw();
            // Seven skaters need four pairs, so one lane stays empty.
            Assert.Equal(4, race.Pairs.Count);
            // Only membership is checked: each race skater is in a lane once, whatever the order
            // of the draw.
            Assert.Equal(PairIds(race.Participants.ToArray()), PairIds(race.Pairs.SelectMany(p => new[] { p.InnerRacer.Skater, p.OuterRacer.Skater }).ToArray()));

            // By count: the groups keep to their own pairs, an odd group's lone skater first.
            race.SeedGroups.AutoConfig.Method = SeedGroupsAutoConfig.AutoMethod.Count;
            race.SeedGroups.AutoCreate();
            // Seven skaters split into 3 and 4, with the unseeded 1007 kept at the front of the
            // first group.
            Assert.Equal("1007,1004,1001|1006,1003,1002,1005", Groups());
            race.DrawMethod = PairDrawMethod.Ordered;
            race.AutoDraw();
            // Ordered draw: 1007 alone in pair 1, then the other two of group 1, then group 2 two
            // by two. PairIds hides which lane each skater has.
            Assert.Equal("1None:1007|2None:1001,1004|3None:1003,1006|4None:1002,1005", Draw());

            race.Pairs.ToggleQuads(1, 4);
            // Pairs 1 to 4 become two quads, each made of a QuadPair1 and a QuadPair2.
            Assert.Equal("1QuadPair1:1007|2QuadPair2:1001,1004|3QuadPair1:1003,1006|4QuadPair2:1002,1005", Draw());
            race.Pairs.Insert(2);
            // An empty pair 2 is added and the later pairs move up by one. The quad it splits
            // loses both marks, while the quad on the old pairs 3 and 4 moves intact to 4 and 5.
            Assert.Equal("1None:1007|2None:|3None:1001,1004|4QuadPair1:1003,1006|5QuadPair2:1002,1005", Draw());
            race.Pairs.Remove(4);
            // Removing pair 4 (1003 and 1006) leaves its quad partner unmarked. Those skaters stay
            // in the race without a lane.
            Assert.Equal("1None:1007|2None:|3None:1001,1004|4None:1002,1005", Draw());
            Assert.Null(race.Participants[1003].Racer);
            // A flag belongs to the skater: a new skater in the lane starts without it.
            var racer = race.Pairs[4].InnerRacer;
            var skater = racer.Skater;
            racer.Flag = Racer.Flags.DQ;
            racer.Skater = race.Participants[1003];
            Assert.Equal(Racer.Flags.None, racer.Flag);
            racer.Skater = skater;
            race.Pairs.Invert();
            // Invert reverses the order of the pairs and numbers them again from 1.
            Assert.Equal("1None:1002,1005|2None:1001,1004|3None:|4None:1007", Draw());

            // A skater who leaves the competition leaves the race, its seed group and its pair.
            c.Participants.Remove(c.Participants[1001]);
            // Skater 1001 leaves group 1 and pair 2, leaving 1004 alone there.
            Assert.Equal(("1007,1004|1006,1003,1002,1005", "1None:1002,1005|2None:1004|3None:|4None:1007"), (Groups(), Draw()));

            // An inverted quad keeps its first half first.
            race.Pairs.ToggleQuads(1, 2);
            race.Pairs.Invert();
            Assert.Equal("1None:1007|2None:|3QuadPair1:1004|4QuadPair2:1002,1005", Draw());
            // Removing the quad half with 1004 leaves its partner, now pair 3, unmarked.
            race.Pairs.Remove(3);
            Assert.Equal("1None:1007|2None:|3None:1002,1005", Draw());
        }

        [Fact]
        public void MassStartDrawsStartPositionsAndNumbersHelmets()
        {
            var c = NewCompetition();
            // Helmets are numbered from 11 by start position.
            var race = new MassStartRace(c, new RaceDistance(RaceDistance.DistanceCategory.MassStart, 16), Race.RaceType.Men, helmetFirst: 11);
            c.Races.Add(race);
            // Seeds are 1500 m times; 2001 and 2003 tie, and 2004 has none.
            string[] seeds = { "1.50,00", "1.48,00", "1.50,00", null, "1.45,00" };
            for (uint i = 0; i < seeds.Length; i++)
                race.Participants.Add(Enter(c, 2001 + i, 0, seeds[i], 1500));
            string Start() => string.Join("|", race.StartPositions.Select(p => $"{p.Number} {p.Racer.Helmet}"));

            race.AutoDraw();
            var order = race.StartPositions.Select(p => p.Racer.Skater.Participant.Id).ToList();
            // Fastest first, 2005 (1.45,00) then 2002 (1.48,00). The tied pair may come in either
            // order, so it is sorted before the check, and the unseeded skater is last.
            Assert.Equal(new uint[] { 2005, 2002 }, order.Take(2));
            Assert.Equal(new uint[] { 2001, 2003 }, order.Skip(2).Take(2).OrderBy(i => i));
            Assert.Equal(2004u, order.Last());
            Assert.Equal("1 11|2 12|3 13|4 14|5 15", Start());

            // Helmet numbers follow the new first number without a new draw.
            race.HelmetFirst = 21;
            Assert.Equal("1 21|2 22|3 23|4 24|5 25", Start());

            race.DrawMethod = MassStartDrawMethod.Random;
            race.AutoDraw();
            // A random draw still places each race skater once, and helmets still run by position.
            Assert.Equal(PairIds(race.Participants.ToArray()), PairIds(race.StartPositions.Select(p => p.Racer.Skater).ToArray()));
            Assert.Equal("1 21|2 22|3 23|4 24|5 25", Start());
        }

        [Fact]
        public void TeamRaceBuildsNamesAndDrawsTeams()
        {
            var c = NewCompetition();
            var race = new TeamRace(c, new RaceDistance(RaceDistance.DistanceCategory.TeamPursuit, 8), Race.RaceType.Men);
            c.Races.Add(race);
            for (int n = 0; n < 3; n++)
                race.Teams.Add(new Team(race, race.Teams.NumberAssign(0), ""));
            string[] clubs = { "Club A", "Club A", "Club B", "Club C", "Club A" };
            // Skaters 2001 and 2002 go to team 1, 2003 and 2004 to team 2, and 2005 to team 3;
            // FirstEmpty gives the next free slot.
            int[] teamOf = { 1, 1, 2, 2, 3 };
            for (uint i = 0; i < clubs.Length; i++)
            {
                var p = Enter(c, 2001 + i);
                p.Info.Club = clubs[i];
                race.Teams[(uint)teamOf[i]].Skaters.FirstEmpty().Skater = (TeamRaceParticipant)race.Participants.Add(p);
            }
            string Names() => string.Join("|", race.Teams.Select(t => t.DisplayName));

            race.Teams.AutoNameByCountry();
            // A team from one country takes that country's name; a mixed team shows its codes
            // joined by '-'.
            Assert.Equal("1 Netherlands|2 GER-NOR|3 Canada", Names());
            race.Teams.AutoNameByClub();
            // Teams 1 and 3 are both all Club A, so they are told apart as 1 and 2. Team 2 mixes
            // clubs and falls back to its number.
            Assert.Equal("1 Club A 1|2 Team 2|3 Club A 2", Names());
            race.Teams.AutoNameByNumber();
            Assert.Equal("1 Team 1|2 Team 2|3 Team 3", Names());

            // Three teams need two pairs; the odd one out has the first pair to itself.
            race.AutoDraw();
            Assert.Equal(2, race.Pairs.Count);
            // The lone team goes in the finishing lane of pair 1, leaving the crossing lane empty.
            Assert.Null(race.Pairs[1].CrossingRacer.Team);
            // All three teams are drawn, each once.
            Assert.Equal(new uint[] { 1, 2, 3 }, race.Pairs.SelectMany(p => new[] { p.FinishingRacer.Team, p.CrossingRacer.Team })
                .Where(t => t != null).Select(t => t.Number).OrderBy(n => n));

            // A flag belongs to the team: a lane given another team starts without it.
            var lane = race.Pairs[2].FinishingRacer;
            lane.Flag = Racer.Flags.DQ;
            lane.Team = race.Pairs[1].FinishingRacer.Team;
            Assert.Equal(Racer.Flags.None, lane.Flag);
        }

        [Fact]
        public void AgeClassFollowsTheRulesAndTheSeason()
        {
            var c = NewCompetition();
            // The season date sets the age classes read below.
            c.StartDate = new DateTime(2018, 11, 10);
            var piet = Enter(c, 2001);
            var carla = Enter(c, 1002);
            var tom = Enter(c, 2005);
            // The men's and ladies' prefixes come from the language table, so the expected values
            // follow whatever language is set.
            var lang = Options.Language.GetInstance();
            var rules = AgeClass.GetInstance();
            try
            {
                rules.Rules = AgeClass.RulesType.Default;
                // Under the default rules, 2001 is SB and 1002 is YD, while 2005 gets '?'.
                Assert.Equal(new[] { lang["M"] + "SB", lang["L"] + "YD", lang["M"] + "?" }, new[] { piet.AgeClass, carla.AgeClass, tom.AgeClass });
                rules.Rules = AgeClass.RulesType.Masters;
                Assert.Equal(lang["M"] + "30", piet.AgeClass);
                // Setting the rules also changes the shared default in Preferences, so the finally
                // block has to put them back.
                Assert.Equal(AgeClass.RulesType.Masters, Preferences.GetInstance().DefaultAgeClass);
                c.StartDate = new DateTime(2019, 11, 10);
                // The class is worked out from the current start date, so a year later 1002 moves
                // to YC.
                Assert.Equal(lang["L"] + "YC", carla.AgeClass);
            }
            finally
            {
                rules.Rules = AgeClass.RulesType.Default;
            }
        }

        /// <summary>
        /// Each case merges a faulty fragment into a file that is otherwise valid, at the given
        /// path, and reading it must throw ParseError.
        /// </summary>
        [Theory]
        [InlineData("participants.skaters[0]", "{ familyname: '', givenname: '' }")]
        [InlineData("races[0]", "{ participants: [ { id: 999 } ] }")]
        [InlineData("races[0]", "{ participants: [ { id: 2001 } ] }")]
        [InlineData("races[0].pairs[0].inner", "{ skater: 2001 }")]
        [InlineData("races[1].teams[0].skaters[0]", "{ position: 5 }")]
        [InlineData("seeding", "{ source: 'bogus' }")]
        [InlineData("seeding.config", "{ method: 'bogus' }")]
        public void CompetitionFileWithAFaultIsRefused(string path, string fault)
        {
            var c = NewCompetition();
            var ladies = new PairsRace(c, RaceDistance.Metric500, Race.RaceType.Ladies);
            c.Races.Add(ladies);
            ladies.Participants.Add(Enter(c, 1001));
            ladies.SeedGroups.AutoCreate();
            ladies.AutoDraw();
            var men = new TeamRace(c, new RaceDistance(RaceDistance.DistanceCategory.TeamPursuit, 8), Race.RaceType.Men);
            c.Races.Add(men);
            var team = new Team(men, men.Teams.NumberAssign(0));
            men.Teams.Add(team);
            // The team's first slot gets skater 2001, so the path teams[0].skaters[0] exists in
            // the file.
            team.Skaters[1].Skater = (TeamRaceParticipant)men.Participants.Add(Enter(c, 2001));
            var json = JsonCompetition.ToJson(c);
            // A deep clone of the untouched file is read first, which proves the failure comes
            // from the merged fault; the clone leaves json itself unchanged.
            JsonCompetition.FromJson((JObject)json.DeepClone());

            ((JObject)json.SelectToken(path)).Merge(JObject.Parse(fault), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Concat });
            Assert.Throws<JsonParser.ParseError>(() => JsonCompetition.FromJson(json));
        }

        [Fact]
        public void ImportFormatKeepsOneColumnOfATypeAndNeedsAName()
        {
            var format = new ImportFormat("f");
            var given = new ImportFormat.ColumnInfo(ImportFormat.ColumnType.GivenName);
            var family = new ImportFormat.ColumnInfo(ImportFormat.ColumnType.FamilyName);
            var name = new ImportFormat.ColumnInfo(ImportFormat.ColumnType.Name);
            var ioc = new ImportFormat.ColumnInfo(ImportFormat.ColumnType.IOC);
            format.ColumnAdd(given);
            // HasErrors returns a message, or null when the format is valid; a given-name column
            // alone is not enough.
            Assert.Equal("No family name column", format.HasErrors());
            format.ColumnAdd(family);
            // The given name was added before the family name, so FamilyNameFirst stays false.
            Assert.Equal((null, false), (format.HasErrors(), format.FamilyNameFirst));

            format.ColumnAdd(ioc);
            format.ColumnAdd(new ImportFormat.ColumnInfo(ImportFormat.ColumnType.IOC));
            format.ColumnAdd(name);
            Assert.Equal(new[] { ImportFormat.ColumnType.Ignore, ImportFormat.ColumnType.Ignore, ImportFormat.ColumnType.Ignore },
                new[] { given.ColType, family.ColType, ioc.ColType });
            // Ignored columns keep their places, so the positions are given 0, family 1, first IOC
            // 2, second IOC 3 and name 4.
            Assert.Equal((3, 4), (format.ColumnIndex(ImportFormat.ColumnType.IOC), format.ColumnIndex(ImportFormat.ColumnType.Name)));

            format.ColumnRemove(name);
            // Removing Name does not restore the ignored given-name and family-name columns.
            Assert.Equal("No name column", format.HasErrors());
            // A column set back to Ignore no longer counts as the name.
            format.ColumnAdd(name);
            name.ColType = ImportFormat.ColumnType.Ignore;
            Assert.Equal("No name column", format.HasErrors());
        }
    }
}
