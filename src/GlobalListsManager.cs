/*
 * Keeps the shared country, track and skater lists current. It mirrors them to JSON files in a
 * per-user folder and refreshes them from the service whenever the connection reports a connect.
 * Assigning the connection in the constructor subscribes to its events. Each connect starts
 * SsrcUpdate, which runs one async method per list. Each method records its own UpdateStatus,
 * pushes a combined line to IStatus and reports failures through SsrcUpdateError, and
 * SsrcUpdateCompleted follows at the end. ReadCache, WriteCache and ClearCache work on the same
 * singleton lists, but the refresh never calls them itself, so callers decide when the cache is
 * loaded or saved.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Threading;
using Vitesse.Data;
using Vitesse.Data.Countries;
using Vitesse.Data.Skaters;
using Vitesse.Data.Tracks;
using Vitesse.Json;
using Vitesse.Lib;
using Vitesse.Options;
using Vitesse.SsrcApiAsync;
using Vitesse.UI;

namespace Vitesse
{
    class GlobalListsManager
    {
        /// <summary>
        /// Per-list refresh state. The status fields start at NotStarted, so before the first
        /// refresh every list shows the first description.
        /// </summary>
        private enum UpdateStatus
        {
            [Description("Not in progress")]
            NotStarted,
            [Description("In progress")]
            InProgress,
            [Description("Completed")]
            Completed,
            [Description("Error")]
            Error
        }

        /// <summary>
        /// Backing field for Connection; assign it only through the property setter so the event
        /// handlers get attached.
        /// </summary>
        Connection connection;

        /// <summary>
        /// The same three file names, joined to DirectoryPath, are used by ReadCache, WriteCache
        /// and ClearCache.
        /// </summary>
        const string SkaterListName = "skaters.json";

        const string TracksListName = "tracks.json";

        const string CountriesListName = "countries.json";


        /// <summary>
        /// Each status field is written only by its own update method and read by
        /// SsrcUpdateStatusUpdate to build the combined status line.
        /// </summary>
        private UpdateStatus countriesStatus;

        private UpdateStatus tracksStatus;

        private UpdateStatus skatersStatus;

        /// <summary>
        /// Set when a refresh starts and cleared after all three list tasks finish, so overlapping
        /// connects cannot start a second refresh.
        /// </summary>
        private bool updateInProgress;

        /// <summary>
        /// Indexed by status value to produce the text shown for each list in the status line.
        /// </summary>
        private static EnumDescriptions<UpdateStatus> UpdateStatusDescriptions = new EnumDescriptions<UpdateStatus>();

        /// <summary>
        /// Raised once per failing list, so one refresh can produce up to three error events; List
        /// holds a label such as "Tracks list".
        /// </summary>
        public class SsrcUpdateErrorArgs
        {
            public ApiError Error { get; private set; }

            public string List { get; private set; }

            public SsrcUpdateErrorArgs(ApiError error, string list)
            {
                Error = error;
                List = list;
            }
        }

        public delegate void SsrcUpdateCompletedHandler();

        public delegate void SsrcUpdateErrorHandler(SsrcUpdateErrorArgs args);

        private IStatus Status { get; set; }

        private Dispatcher Dispatcher { get; set; }

        private SkatersOmitted SkatersOmitted { get; set; }

        /// <summary>
        /// The Connection assignment goes through the setter, so any connect after construction
        /// starts a refresh.
        /// </summary>
        public GlobalListsManager(Connection connection, IStatus status, Dispatcher dispatcher)
        {
            Connection = connection;
            Status = status;
            Dispatcher = dispatcher;
        }

        /// <summary>
        /// Recomputed on every read: a fixed subfolder under the current user's local application
        /// data folder.
        /// </summary>
        public static string DirectoryPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                    "SSRC_Vitesse");
            }
        }

        /// <summary>
        /// If the folder is missing, nothing is loaded. A missing file leaves that list untouched,
        /// and a file that fails to read or parse is skipped without stopping the others.
        /// </summary>
        public void ReadCache()
        {
            if (Directory.Exists(DirectoryPath))
            {
                string path = Path.Combine(DirectoryPath, CountriesListName);

                if (File.Exists(path))
                {
                    // The JSON root must be an object. Any other root makes the cast throw, and
                    // the empty catch swallows it like any parse error.
                    CountryList countries = CountryList.GetInstance();
                    try
                    {
                        using (FileStream fs = File.OpenRead(path))
                        {
                            using (StreamReader sr = new StreamReader(fs))
                            {
                                JObject obj = (JObject)JObject.ReadFrom(new Newtonsoft.Json.JsonTextReader(sr));
                                countries.FromApiList(JsonCountryList.FromJson(obj));
                            }
                            fs.Close();
                        }
                    }
                    catch { }
                }

                path = Path.Combine(DirectoryPath, TracksListName);

                if (File.Exists(path))
                {
                    TrackList tracks = TrackList.GetInstance();

                    try
                    {
                        using (FileStream fs = File.OpenRead(path))
                        {
                            using (StreamReader sr = new StreamReader(fs))
                            {
                                JObject obj = (JObject)JObject.ReadFrom(new Newtonsoft.Json.JsonTextReader(sr));
                                tracks.FromApiList(JsonTrackList.FromJson(obj));
                            }
                            fs.Close();
                        }
                    }
                    catch { }
                }

                // Skaters load after countries, the same order the live refresh enforces between
                // these two lists.
                path = Path.Combine(DirectoryPath, SkaterListName);

                if (File.Exists(path))
                {
                    SkaterList skaters = SkaterList.GetInstance();

                    try
                    {
                        using (FileStream fs = File.OpenRead(path))
                        {
                            using (StreamReader sr = new StreamReader(fs))
                            {
                                JObject obj = (JObject)JObject.ReadFrom(new Newtonsoft.Json.JsonTextReader(sr));
                                skaters.FromApiList(JsonSkaterList.FromJson(obj));
                            }
                            fs.Close();
                        }
                    }
                    catch { }
                }

            }
        }

        /// <summary>
        /// Serialises each singleton list through ToApiList into its file, creating the folder if
        /// needed. One try covers all three writes, so a failure on one skips every later write and
        /// the caller is not told.
        /// </summary>
        public void WriteCache()
        {
            try
            {
                if (!Directory.Exists(DirectoryPath))
                {
                    Directory.CreateDirectory(DirectoryPath);
                }

                string path = Path.Combine(DirectoryPath, CountriesListName);

                // Any earlier copy is removed before the new file is created.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                using (FileStream fs = File.Create(path))
                {
                    JObject obj = JsonCountryList.ToJson(CountryList.GetInstance().ToApiList());

                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        using (Newtonsoft.Json.JsonTextWriter jw = new Newtonsoft.Json.JsonTextWriter(sw))
                        {
                            obj.WriteTo(jw);
                        }
                    }
                    fs.Close();
                }

                path = Path.Combine(DirectoryPath, TracksListName);

                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                using (FileStream fs = File.Create(path))
                {
                    JObject obj = JsonTrackList.ToJson(TrackList.GetInstance().ToApiList());

                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        using (Newtonsoft.Json.JsonTextWriter jw = new Newtonsoft.Json.JsonTextWriter(sw))
                        {
                            obj.WriteTo(jw);
                        }
                    }
                    fs.Close();
                }

                path = Path.Combine(DirectoryPath, SkaterListName);

                if (File.Exists(path))
                {
                    File.Delete(path);
                }


                using (FileStream fs = File.Create(path))
                {
                    JObject obj = JsonSkaterList.ToJson(SkaterList.GetInstance().ToApiList());

                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        using (Newtonsoft.Json.JsonTextWriter jw = new Newtonsoft.Json.JsonTextWriter(sw))
                        {
                            obj.WriteTo(jw);
                        }
                    }
                    fs.Close();
                }
            }
            catch { }
        }

        /// <summary>
        /// Static, so the cache can be cleared without a manager instance. The folder is left in
        /// place, and a single try means an error on one file leaves the later files on disk.
        /// </summary>
        public static void ClearCache()
        {
            try
            {
                string path = Path.Combine(DirectoryPath, TracksListName);

                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                path = Path.Combine(DirectoryPath, CountriesListName);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                path = Path.Combine(DirectoryPath, SkaterListName);

                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch { }
        }

        public event SsrcUpdateCompletedHandler SsrcUpdateCompleted;

        public event SsrcUpdateErrorHandler SsrcUpdateError;

        /// <summary>
        /// Every assignment subscribes to Connected and Disconnected. A null value throws at the
        /// first subscription.
        /// </summary>
        public Connection Connection
        {
            get
            {
                return connection;
            }
            private set
            {
                connection = value;
                connection.Connected += Connection_Connected;
                connection.Disconnected += Connection_Disconnected;
            }
        }

        /// <summary>
        /// Runs the country and track refreshes concurrently, the skater refresh once the countries
        /// are in, and raises SsrcUpdateCompleted once all have finished, even if some failed. A
        /// connect that arrives while a refresh is running is ignored, not queued. The flag is only safe to check and set without a lock because the
        /// continuations are assumed to resume on the same dispatcher thread.
        /// </summary>
        private async void SsrcUpdate()
        {
            if (!updateInProgress)
            {
                updateInProgress = true;

                // Countries and tracks are fetched in parallel. A skater entry looks up its country
                // while it is parsed, so the skater list waits for the country list.
                var countries = CountryListUpdate();
                var tracks = TrackListUpdate();
                // The country task is passed in, not awaited here. CountryListUpdate catches its
                // own exceptions, so that task completes normally even when the country fetch
                // fails, and the skater fetch still goes ahead.
                var skaters = SkaterListUpdate(countries);

                // By now each update method has run up to its first await and set its status to
                // InProgress, so this line normally shows all three as busy.
                SsrcUpdateStatusUpdate();

                await Task.WhenAll(countries, tracks, skaters);

                // The flag is cleared before OnCompleted, so a connect triggered from a completion
                // handler can start a new refresh.
                updateInProgress = false;

                OnCompleted();
            }
        }

        /// <summary>
        /// An ApiErrorException passes its own error through. Any other exception becomes a
        /// Retreive error carrying the exception message, so error handlers always receive an
        /// ApiError.
        /// </summary>
        private ApiError ExceptionToError(Exception e)
        {
            ApiError err;

            if (e is ApiErrorException)
            {
                err = ((ApiErrorException)e).Error;
            }
            else
            {
                err = new ApiError(ApiError.ErrorType.Retreive, e.Message);
            }

            return err;
        }

        /// <summary>
        /// The status becomes Completed before the native-name loop runs. An exception in that loop
        /// therefore turns it back to Error and reports a countries error.
        /// </summary>
        private async Task CountryListUpdate()
        {
            countriesStatus = UpdateStatus.InProgress;
            try
            {
                await CountryList.GetInstance().SsrcUpdate();
                countriesStatus = UpdateStatus.Completed;

                // Set native names where configured
                foreach (string countryCode in NativeNames.Get())
                {
                    // Codes that are not in the refreshed list come back null and are skipped.
                    CountryListEntry entry = CountryList.GetInstance()[countryCode];
                    if (entry != null)
                    {
                        entry.UseNative = true;
                    }
                }
            }
            catch (Exception e)
            {
                countriesStatus = UpdateStatus.Error;
                OnError(ExceptionToError(e), "Countries list");
            }

            // Runs after both the success and the failure path, so the line always shows this
            // list's final state.
            SsrcUpdateStatusUpdate();
        }

        private async Task TrackListUpdate()
        {
            tracksStatus = UpdateStatus.InProgress;
            try
            {
                await TrackList.GetInstance().SsrcUpdate();
                tracksStatus = UpdateStatus.Completed;
            }
            catch (Exception e)
            {
                tracksStatus = UpdateStatus.Error;
                OnError(ExceptionToError(e), "Tracks list");
            }

            SsrcUpdateStatusUpdate();
        }

        /// <summary>
        /// The status is InProgress from the start, including the time spent waiting on the country
        /// task. Steps run in order: countries, skater fetch, omitted fetch, purge. A failure at
        /// any step marks the list Error and skips the remaining steps.
        /// </summary>
        private async Task SkaterListUpdate(Task countries)
        {
            skatersStatus = UpdateStatus.InProgress;
            try
            {
                await countries;
                await SkaterList.GetInstance().SsrcUpdate();

                // A fresh omitted list is fetched on every refresh and used only for this purge.
                SkatersOmitted omitted = new SkatersOmitted();

                await omitted.SsrcUpdate();

                SkaterList.GetInstance().PurgeOmitted(omitted);

                skatersStatus = UpdateStatus.Completed;
            }
            catch (Exception e)
            {
                skatersStatus = UpdateStatus.Error;
                OnError(ExceptionToError(e), "Skaters list");
            }

            SsrcUpdateStatusUpdate();
        }

        /// <summary>
        /// With no IStatus, nothing is shown. Example: with countries Completed, tracks Error and
        /// skaters InProgress, the line lists each of the three descriptions, and the busy flag is
        /// true because the skaters are still running.
        /// </summary>
        private void SsrcUpdateStatusUpdate()
        {
            if (Status != null)
            {
                string statusMessage =
                    $"Updating Countries: {UpdateStatusDescriptions[countriesStatus]}, " +
                    $"Tracks: {UpdateStatusDescriptions[tracksStatus]}, " +
                    $"Skaters: {UpdateStatusDescriptions[skatersStatus]}";

                // If any lists are in progress, mark update as in progress.
                // Otherwise mark update as complete with a timeout of 10
                if (countriesStatus == UpdateStatus.InProgress ||
                    tracksStatus == UpdateStatus.InProgress ||
                    skatersStatus == UpdateStatus.InProgress)
                {
                    Status.Update(statusMessage, true);
                }
                else
                {
                    // Reached only when none of the three lists is InProgress, including when some
                    // of them ended in Error.
                    Status.Update(statusMessage, false, 10);
                }
            }
        }

        private void Connection_Disconnected()
        {
            // Nothing to do here.
        }

        /// <summary>
        /// With no subscribers, nothing happens.
        /// </summary>
        private void OnCompleted()
        {
            SsrcUpdateCompleted?.Invoke();
        }

        private void OnError(ApiError error, string list)
        {
            // Called from inside each list's catch block, so an exception thrown by a handler
            // leaves that list method before it updates the status line.
            SsrcUpdateError?.Invoke(new SsrcUpdateErrorArgs(error, list));
        }

        private void Connection_Connected()
        {
            // Each connect notification asks for a refresh; SsrcUpdate itself drops the request if
            // one is already running.
            SsrcUpdate();
        }
    }
}
