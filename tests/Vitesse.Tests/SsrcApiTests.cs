/*
 * Points the program's API connection at a local StandInServer and drives the real request classes
 * against it. StandInFixture starts one server for the whole class and restores the base URL when
 * disposed. The test constructor sets the base URL again because tests redirect it to a stopped
 * server. Reconnect and Run turn the event-driven connection and the callback-driven queue into
 * blocking calls with a 5 second limit. The tests can then check lists, skater bests, the version
 * check and errors in order.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading;
using SsrcApiStandIn;
using Vitesse.Competition.Skaters;
using Vitesse.Data;
using Vitesse.Data.Countries;
using Vitesse.Data.Skaters;
using Vitesse.Data.Tracks;
using Vitesse.Lib;
using Vitesse.Properties;
using Vitesse.SsrcApi;
using Xunit;
using Connection = Vitesse.SsrcApiAsync.Connection;

namespace Vitesse.Tests
{
    /// <summary>
    /// One stand-in service for the class; the program's connection and lists are singletons.
    /// </summary>
    public class StandInFixture : IDisposable
    {
        public StandInServer Server { get; } = new StandInServer();
        /// <summary>
        /// Read when the fixture is built, before any test changes the setting.
        /// </summary>
        private readonly string baseUrl = Settings.Default.SsrcApiBaseUrl;

        public StandInFixture()
        {
            Server.Start();
        }

        public void Dispose()
        {
            Settings.Default.SsrcApiBaseUrl = baseUrl;
            Server.Stop();
        }
    }

    [Collection("Net")]
    public class SsrcApiTests : IClassFixture<StandInFixture>
    {
        private readonly string baseUrl;

        public SsrcApiTests(StandInFixture fixture)
        {
            // xUnit creates a new instance per test, so every test starts with the running
            // server's base URL.
            Settings.Default.SsrcApiBaseUrl = baseUrl = fixture.Server.BaseUrl;
        }

        private static Connection Reconnect()
        {
            Connection connection = Connection.GetInstance();
            // The connection is a singleton shared by all tests, so it is reset before each
            // connect.
            connection.Disconnect();
            // Connect ends by raising one of the two.
            var settled = new ManualResetEventSlim();
            connection.Connected += settled.Set;
            connection.Disconnected += settled.Set;
            connection.Connect();
            Assert.True(settled.Wait(5000), "timed out");
            // The handlers are removed so later connects don't set an event that is already
            // finished.
            connection.Connected -= settled.Set;
            connection.Disconnected -= settled.Set;
            return connection;
        }

        /// <summary>
        /// Runs the requests on the queue and hands back their results, as the manager's handlers
        /// get them before it moves to the dispatcher.
        /// </summary>
        private static ApiResult[] Run(ApiQueue queue, params Func<ApiRequest.ApiRequestCompletedHandler, ApiRequest>[] requests)
        {
            var results = new ApiResult[requests.Length];
            var done = new CountdownEvent(requests.Length);
            for (int i = 0; i < requests.Length; i++)
            {
                // The loop variable is copied so each callback writes its own slot of results,
                // keeping results in request order whatever order they complete in.
                int n = i;
                // Add returns false when the queue refuses a request, which the last test expects
                // once the connection has failed.
                Assert.True(queue.Add(requests[i](result => { results[n] = result; done.Signal(); })));
            }
            // Every callback signals once, so the wait ends when all requests have reported.
            Assert.True(done.Wait(5000), "timed out");
            return results;
        }

        [Fact]
        public void ConnectFetchesListsThroughGlobalListsManager()
        {
            // No cache: the skater list must wait for the countries its entries look up.
            CountryList.GetInstance().Clear();
            TrackList.GetInstance().Clear();
            SkaterList.GetInstance().Clear();
            // Built as its constructor does with no status and no dispatcher: the constructor's
            // signature names WPF's Dispatcher, which doesn't load here.
            var lists = (GlobalListsManager)RuntimeHelpers.GetUninitializedObject(typeof(GlobalListsManager));
            typeof(GlobalListsManager).GetProperty("Connection").SetValue(lists, Connection.GetInstance());
            var errors = new ConcurrentBag<GlobalListsManager.SsrcUpdateErrorArgs>();
            var completed = new ManualResetEventSlim();
            // Errors are collected rather than thrown, so the test can assert that none arose
            // after each round.
            lists.SsrcUpdateError += errors.Add;
            lists.SsrcUpdateCompleted += completed.Set;

            // Reconnect alone is relied on to make the manager fetch all three lists and then
            // raise SsrcUpdateCompleted.
            Assert.True(Reconnect().IsConnected);
            Assert.True(completed.Wait(5000), "timed out");

            Assert.Empty(errors);
            Assert.Equal("Netherlands", CountryList.GetInstance()["NED"].Name);
            Assert.Equal("Calgary", TrackList.GetInstance()[2].Location);
            Assert.Equal("Jansen", SkaterList.GetInstance()[1].FamilyName);

            // An update that fails while the service is down doesn't block the next one, which
            // also drops a skater the service has since omitted.
            using (var stopped = new StandInServer())
            {
                stopped.Start();
                stopped.Stop();
                Settings.Default.SsrcApiBaseUrl = stopped.BaseUrl;
            }
            Assert.ThrowsAny<Exception>(() => SkaterList.GetInstance().SsrcUpdate().GetAwaiter().GetResult());
            Settings.Default.SsrcApiBaseUrl = baseUrl;
            SkaterList.GetInstance().Clear();
            // Skater 9 is added by hand; the next update must remove it because the service
            // doesn't list it.
            SkaterList.GetInstance().Add(9, "Old", "Entry", "", "NED", true, null);
            // Reset so the wait below sees only the second update's completion.
            completed.Reset();

            Assert.True(Reconnect().IsConnected);
            Assert.True(completed.Wait(5000), "timed out");

            Assert.Empty(errors);
            Assert.Equal("Jansen", SkaterList.GetInstance()[1].FamilyName);
            Assert.Null(SkaterList.GetInstance()[9]);
        }

        [Fact]
        public void ParticipantBestsArriveThroughApiQueue()
        {
            Assert.True(Reconnect().IsConnected);
            // The competition start date fixes, through SeasonStart, the season the SB request
            // asks for.
            var competition = new Competition.Competition { StartDate = new DateTime(2024, 12, 1) };
            var participant = new Participant(competition.Participants, 1, true,
                new Participant.ParticipantInfo("Jansen", "Pieter", country: "NED"));
            competition.Participants.Add(participant);
            var config = competition.SeedTimesConfig;
            // Seed times are asked for within this date window, with the ISU setting and a track
            // filter that excludes high-altitude tracks.
            config.StartDate = new DateTime(2022, 7, 1);
            config.EndDate = new DateTime(2025, 6, 30);
            config.TrackFilter.HighAlt = false;

            ApiResult[] results = Run(new ApiQueue(),
                done => new PRRequest(done, participant.Id),
                done => new SBRequest(done, participant.Id, DateFormatter.SeasonStart(competition.StartDate)),
                done => new SeedTimesRequest(done, participant.Id, config.StartDate, config.EndDate, config.ISU, config.TrackFilter));

            // What ParticipantTimesManager does on the dispatcher with each result.
            var prs = (SkaterBestsResult)results[0];
            var sbs = (SkaterBestsResult)results[1];
            var seeds = (SkaterBestsResult)results[2];
            // Each result is applied to the participant with the id it carries, here skater 1.
            competition.Participants[prs.SkaterId].SsrcPRsUpdate(prs.Bests);
            competition.Participants[sbs.SkaterId].SsrcSBsUpdate(sbs.Bests);
            competition.Participants[seeds.SkaterId].SsrcSeedTimesUpdate(seeds.Bests);

            // Times are compared as the integers Time produces, so differences in notation don't
            // matter.
            Assert.Equal(new Time("34.61").TimeInt, participant.PRs[500].Time.TimeInt);
            Assert.Equal(new Time("34.98").TimeInt, participant.SBs[500].Time.TimeInt);
            Assert.Equal(new Time("35.10").TimeInt, participant.SeedTimes[500].Time.TimeInt);
            Assert.Equal("Heerenveen", participant.SeedTimes[500].Location);
        }

        [Fact]
        public void LatestVersionIsAskedAndOfferedWhenNewer()
        {
            // Blocking on Result waits for the request to finish on its task.
            var latest = (Vitesse.SsrcApiAsync.AppVersionsResult)new Vitesse.SsrcApiAsync.AppVersionsRequest().Execute().Result;
            Assert.Equal("5.2.7", latest.Version.ToString());
            // The running version must be older than 5.2.7 for the update to be offered.
            Assert.True(UpdateCheck.UpdateDue(Version.Current(), latest.Version, "", DateTime.MinValue, DateTime.Now));
        }

        [Fact]
        public void UnknownSkaterAndStoppedServiceGiveErrors()
        {
            Assert.True(Reconnect().IsConnected);
            var queue = new ApiQueue();
            // An id the service doesn't know gives a failed result of type Retreive whose info
            // carries the 404 status.
            ApiResult unknown = Run(queue, done => new PRRequest(done, 999))[0];
            Assert.False(unknown.Success);
            Assert.Equal(ApiError.ErrorType.Retreive, unknown.Error.Error);
            Assert.Contains("404", unknown.Error.ErrorInfo);

            using (var stopped = new StandInServer())
            {
                stopped.Start();
                stopped.Stop();
                Settings.Default.SsrcApiBaseUrl = stopped.BaseUrl;
            }
            // The same queue keeps working after an error, and a refused connection is also
            // reported as Retreive.
            ApiResult refused = Run(queue, done => new PRRequest(done, 1))[0];
            Assert.False(refused.Success);
            Assert.Equal(ApiError.ErrorType.Retreive, refused.Error.Error);

            // With the service down Connect ends disconnected, and the queue then rejects new
            // requests.
            Assert.False(Reconnect().IsConnected);
            Assert.False(queue.Add(new PRRequest(result => { }, 1)));
        }
    }
}
