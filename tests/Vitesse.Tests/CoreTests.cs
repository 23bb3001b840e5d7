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
        static Competition.Competition NewCompetition()
        {
            var c = new Competition.Competition();
            c.StartDate = new DateTime(2026, 1, 10);
            c.EndDate = new DateTime(2026, 1, 11);
            return c;
        }

        static Participant Enter(Competition.Competition c, uint id, uint number = 0, string seed500 = null)
        {
            var p = new Participant(c.Participants, SkaterList.GetInstance()[id], null, number);
            if (seed500 != null)
                p.SeedTimes.Add(new SkaterBest(500, seed500));
            c.Participants.Add(p);
            return p;
        }

        static string Ids(System.Collections.Generic.IEnumerable<RaceParticipant> skaters)
            => string.Join(",", skaters.Select(s => s.Participant.Id));

        [Fact]
        public void SavedCompetitionReadsBackWhole()
        {
            var c = NewCompetition();
            c.Name = "Winter Cup";
            c.Track = new CompetitionTrack(TrackList.GetInstance()[9], null, "Olympic Oval");
            c.SeedTimesConfig.StartDate = new DateTime(2025, 9, 1);
            c.SeedTimesConfig.EndDate = new DateTime(2026, 1, 5);
            c.SeedTimesConfig.ISU = true;
            var anna = Enter(c, 1001, 7, "40,12");
            anna.Info.Club = "Thialf";
            var carla = Enter(c, 1002, 0, "42,50");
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
            race.Pairs.ToggleQuads(1, 2);
            race.Pairs[2].OuterRacer.Time.TimeStr = "40,50";

            var file = new MemoryStream();
            new CompetitionWriter(file).Write(c);
            var r = new CompetitionReader(new MemoryStream(file.ToArray())).Read();

            Assert.Equal(("Winter Cup", c.StartDate, c.EndDate), (r.Name, r.StartDate, r.EndDate));
            Assert.Equal(((ushort)9, "Calgary", "Olympic Oval"), (r.Track.Id, r.Track.Location, r.Track.Venue));
            Assert.Equal((SeedTimesConfig.TimeSource.DateRange, new DateTime(2025, 9, 1), new DateTime(2026, 1, 5), true),
                (r.SeedTimesConfig.Source, r.SeedTimesConfig.StartDate, r.SeedTimesConfig.EndDate, r.SeedTimesConfig.ISU));
            string Skater(Participant p) => $"{p.Id} {p.RaceNumber} {p.Male} {p.Info.Name} {p.Info.Club} {p.IOC} {p.DateOfBirth:d} {p.SeedTimes[RaceDistance.Metric500].Time}";
            Assert.Equal(c.Participants.Select(Skater).OrderBy(s => s), r.Participants.Select(Skater).OrderBy(s => s));
            Assert.Contains("KOK Ria (Jr) Jaap Eden", string.Join("|", r.Participants.Select(Skater)));

            string Draw(PairsRace pr) => $"{pr.Name} {pr.Date:d} {pr.DrawMethod} {pr.FillPairs} / "
                + string.Join("|", pr.SeedGroups.Select(g => $"{g.Name} {g.AutoCreated}: {Ids(g.Skaters)}")) + " / "
                + string.Join("|", pr.Pairs.Select(p => $"{p.Number} {p.Quad} {p.InnerRacer.Skater?.Participant.Id} {p.OuterRacer.Skater?.Participant.Id} {p.OuterRacer.Time}"));
            Assert.Equal(Draw(race), Draw((PairsRace)r.Races.Single()));
            Assert.Equal("Day 1", r.Races.Single().Group.Name);
        }

        [Fact]
        public void RaceNumbersAreGivenRenumberedAndClashesKept()
        {
            var c = NewCompetition();
            var smithCan = Enter(c, 1003);
            var anna = Enter(c, 1001);
            var carla = Enter(c, 1002);
            var piet = Enter(c, 2001);
            var smithUsa = Enter(c, 1004, 2);
            Assert.Equal(new uint[] { 1, 2, 3, 101, 4 }, new[] { smithCan, anna, carla, piet, smithUsa }.Select(p => p.RaceNumber));
            var clash = c.Participants.DuplicateNumbers.Single();
            Assert.Equal((2u, smithUsa), (clash.Key, clash.Value.Participants.Single()));

            // Renumbering the women gives them the numbers from the start again, in name order.
            c.Participants.RaceNumbers.ResetLadies();
            Assert.Equal(new uint[] { 1, 2, 3, 4 }, new[] { carla, anna, smithCan, smithUsa }.Select(p => p.RaceNumber));
            Assert.Equal(101u, piet.RaceNumber);
            Assert.Same(anna, c.Participants.ByNumber(2));

            c.Participants.Remove(smithUsa);
            Assert.True(c.Participants.DuplicateNumbers.IsEmpty);
        }

        [Fact]
        public void PastedParticipantsAreMatchedAndImported()
        {
            var c = NewCompetition();
            var format = new ImportFormat("numbered") { Separator = ';', CommentChars = "#" };
            foreach (var type in new[] { ImportFormat.ColumnType.RaceNumber, ImportFormat.ColumnType.Name, ImportFormat.ColumnType.IOC,
                                         ImportFormat.ColumnType.AgeClass, ImportFormat.ColumnType.Club })
                format.ColumnAdd(new ImportFormat.ColumnInfo(type));
            ImportFormats.GetInstance().ParticipantsFormat = format;
            var import = new ImportedParticipants(c);

            import.Paste("# entries\r\n5;de Vries Anna;NED;LSA;Thialf\r\n6;Smith Beth;USA;L;\n\n7;Nobody Here;NED;LSA;\n105;Jansen Piet;NED;MSA;\n");
            Assert.Equal((4, 3), (import.Count, import.MatchedCount));
            import.DoImport();

            Assert.Equal("Nobody Here", import.Single().Name);
            Assert.True(import.UnmatchedPresent);
            string Entry(Participant p) => $"{p.Id} {p.RaceNumber} {p.Info.Club}";
            Assert.Equal(new[] { "1001 5 Thialf", "1004 6 ", "2001 105 " }, c.Participants.Select(Entry).OrderBy(s => s));
        }
    }
}
