/*
 * Builds the fixture competition and writes it with the FinishLynx people writer and the two JSON
 * writers, each into a fresh temp file. It then parses each file back and checks headers, skater
 * rows and race start lists against the values ReportFixture puts in.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Vitesse.Export.FinishLynx;
using Vitesse.Export.Json;
using Xunit;

namespace Vitesse.Tests
{
    /// <summary>
    /// The FinishLynx and JSON exports written to the file their writers' save dialogs choose.
    /// </summary>
    public class ExportTests
    {
        [Fact]
        public void FinishLynxPeopleFile()
        {
            var competition = ReportFixture.Build();
            var file = ReportFixture.OutFile(".ppl");

            new LynxPpl(competition).Write(file);

            var lines = File.ReadAllLines(file.FullName);
            Assert.Equal(";Winter Cup", lines[0]);
            Assert.Equal(";" + new Reports.CompetitionInfo(competition).Date, lines[2]);
            // Rows after the three header lines come in id order as id, family name, given name,
            // then the club, or the country when the club is empty. Letters such as Ø, Å and ü
            // come out as plain letters.
            Assert.Equal(new[] { "1,Jansen,Anna,Thialf", "2,Ostergaard,Ase,NOR", "3,Smith,Kate,USA" }, lines.Skip(3).Take(3));
            Assert.Contains(lines, l => l.EndsWith(",Muller,Jurgen,ESV Zurich"));
            // Three header lines plus one line per fixture skater: 3 + 7 = 10.
            Assert.Equal(3 + ReportFixture.Skaters.Length, lines.Length);
        }

        [Fact]
        public void JsonParticipants()
        {
            var competition = ReportFixture.Build();
            var file = ReportFixture.OutFile(".json");

            new JsonexParticipantsWriter(competition).Write(file);

            var json = JObject.Parse(File.ReadAllText(file.FullName));
            Assert.Equal("Winter Cup", (string)json["info"]["name"]);
            // The participants writer leaves the races key out entirely.
            Assert.Null(json["races"]);
            var skaters = (JArray)json["skaters"];
            Assert.Equal(ReportFixture.Skaters.Length, skaters.Count);
            var anna = skaters.Single(s => (string)s["familyname"] == "Jansen");
            Assert.Equal("Thialf", (string)anna["org"]);
            Assert.False((bool)anna["male"]);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void JsonPairs(bool participants)
        {
            var competition = ReportFixture.Build();
            var file = ReportFixture.OutFile(".json");

            new JsonexPairsWriter(competition, competition.Races).Write(file, participants);

            var json = JObject.Parse(File.ReadAllText(file.FullName));
            Assert.Equal("Winter Cup", (string)json["info"]["name"]);
            // With participants false the skaters key may be absent, so a null count is read as 0.
            // With true it holds all 7 fixture skaters.
            Assert.Equal(participants ? ReportFixture.Skaters.Length : 0, json["skaters"]?.Count() ?? 0);
            var races = (JArray)json["races"];
            Assert.Equal(new[] { "pairs", "massstart", "teampursuit" }, races.Select(r => (string)r["type"]));
            var pairs = (JArray)races[0]["startlist"];
            Assert.Equal(2, pairs.Count);
            // Either lane of a pair can be null because three women fill two pairs, so the first
            // skater present is taken from the inner and outer lanes in order.
            var first = pairs.SelectMany(p => new[] { p["inner"], p["outer"] }).First(s => s != null);
            Assert.NotNull((string)first["seedtime"]);
            // The mass start holds the 4 fixture men, and the first one in its start list has
            // helmet 1.
            Assert.Equal(4, races[1]["startlist"].Count());
            Assert.Equal(1, (int)races[1]["startlist"][0]["helmet"]);
            // Each fixture team has two skaters, listed under the finishing entry of the first
            // start.
            Assert.Equal(2, races[2]["startlist"][0]["finishing"]["skaters"].Count());
        }
    }
}
