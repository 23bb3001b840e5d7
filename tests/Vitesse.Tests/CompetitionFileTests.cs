using System.IO;
using Vitesse.Json;
using Xunit;

namespace Vitesse.Tests
{
    public class CompetitionFileTests
    {
        [Fact]
        public void SavedCompetitionReadsBack()
        {
            var competition = new Competition.Competition();
            competition.Name = "Winter Cup";

            var file = new MemoryStream();
            new CompetitionWriter(file).Write(competition);
            var read = new CompetitionReader(new MemoryStream(file.ToArray())).Read();

            Assert.Equal("Winter Cup", read.Name);
        }
    }
}
