/*
 * Sets up the shared starting state for the tests. The constructor first pins the preferences and
 * the age-class rules, then empties and refills the country, track and skater singletons from
 * inline JSON. CoreCollection binds this fixture to the xUnit collection "Core", so its tests
 * share one fixture instance. Parallel runs are disabled for the assembly, so no other test
 * changes the singletons under them.
 */
using System;
using Newtonsoft.Json.Linq;
using Vitesse.Competition.Races.PairsRace;
using Vitesse.Data.Countries;
using Vitesse.Data.Skaters;
using Vitesse.Data.Tracks;
using Vitesse.Json;
using Vitesse.Lib;
using Xunit;

namespace Vitesse.Tests
{
    /// <summary>
    /// Fills the country, track and skater list singletons through their own parsers, as the
    /// program does from its cache files, and pins in memory the preferences a new competition
    /// reads, so no test depends on the machine's saved settings.
    /// </summary>
    public class CoreFixture
    {
        public CoreFixture()
        {
            var prefs = Preferences.GetInstance();
            prefs.StartNumberLadies = 1;
            prefs.StartNumberMen = 101;
            // Track 7 is the Heerenveen entry loaded below, so the preferred track exists in the
            // track list.
            prefs.TrackId = 7;
            prefs.TrackVenue = "";
            prefs.DefaultSeedGroupMethod = SeedGroupsAutoConfig.AutoMethod.Size;
            prefs.DefaultSeedGroupSize = 8;
            prefs.DefaultSeedGroupCount = 2;
            prefs.DefaultPairsInvert = false;
            AgeClass.GetInstance().Rules = AgeClass.RulesType.Default;

            // Emptied first so that these shared singletons hold only the entries loaded below,
            // whatever an earlier test left in them.
            CountryList.GetInstance().Clear();
            TrackList.GetInstance().Clear();
            SkaterList.GetInstance().Clear();

            CountryList.GetInstance().FromApiList(JsonCountryList.FromJson(JObject.Parse(@"{ ""lastid"": 5, ""countries"": [
                { ""id"": 1, ""abbrev"": ""NED"", ""name"": ""Netherlands"" }, { ""id"": 2, ""abbrev"": ""GER"", ""name"": ""Germany"" },
                { ""id"": 3, ""abbrev"": ""NOR"", ""name"": ""Norway"" }, { ""id"": 4, ""abbrev"": ""CAN"", ""name"": ""Canada"" },
                { ""id"": 5, ""abbrev"": ""USA"", ""name"": ""United States"" } ] }")));
            TrackList.GetInstance().FromApiList(JsonTrackList.FromJson(JObject.Parse(@"{ ""tracks"": [
                { ""id"": 7, ""location"": ""Heerenveen"" }, { ""id"": 9, ""location"": ""Calgary"" } ] }")));
            // Skaters 1003 and 1004 share a name but differ in country, and 1005 and 2006 share a
            // name but differ in gender. Only three skaters have a birth date.
            SkaterList.GetInstance().FromApiList(JsonSkaterList.FromJson(JObject.Parse(@"{ ""skaters"": [
                { ""id"": 1001, ""fn"": ""de Vries"", ""gn"": ""Anna"", ""cn"": ""NED"", ""g"": ""f"", ""db"": ""1995-03-10"" },
                { ""id"": 1002, ""fn"": ""Berg"", ""gn"": ""Carla"", ""cn"": ""NED"", ""g"": ""f"", ""db"": ""2008-08-01"" },
                { ""id"": 1003, ""fn"": ""Smith"", ""gn"": ""Beth"", ""cn"": ""CAN"", ""g"": ""f"" },
                { ""id"": 1004, ""fn"": ""Smith"", ""gn"": ""Beth"", ""cn"": ""USA"", ""g"": ""f"" },
                { ""id"": 1005, ""fn"": ""Kok"", ""gn"": ""Dora"", ""cn"": ""NED"", ""g"": ""f"" },
                { ""id"": 1006, ""fn"": ""Lang"", ""gn"": ""Eva"", ""cn"": ""GER"", ""g"": ""f"" },
                { ""id"": 1007, ""fn"": ""Moe"", ""gn"": ""Fia"", ""cn"": ""NOR"", ""g"": ""f"" },
                { ""id"": 2001, ""fn"": ""Jansen"", ""gn"": ""Piet"", ""cn"": ""NED"", ""g"": ""M"", ""db"": ""1988-01-01"" },
                { ""id"": 2002, ""fn"": ""de Groot"", ""gn"": ""Kees"", ""cn"": ""NED"", ""g"": ""m"" },
                { ""id"": 2003, ""fn"": ""Muller"", ""gn"": ""Hans"", ""cn"": ""GER"", ""g"": ""m"" },
                { ""id"": 2004, ""fn"": ""Olsen"", ""gn"": ""Erik"", ""cn"": ""NOR"", ""g"": ""m"" },
                { ""id"": 2005, ""fn"": ""Brown"", ""gn"": ""Tom"", ""cn"": ""CAN"", ""g"": ""m"" },
                { ""id"": 2006, ""fn"": ""Kok"", ""gn"": ""Dora"", ""cn"": ""NED"", ""g"": ""m"" } ] }")));
        }
    }

    /// <summary>
    /// Test classes marked with the collection name "Core" get this one CoreFixture, built before
    /// the first of them runs.
    /// </summary>
    [CollectionDefinition("Core")]
    public class CoreCollection : ICollectionFixture<CoreFixture>
    {
    }
}
