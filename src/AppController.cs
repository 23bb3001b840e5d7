/*
 * Drives the main window: it holds the one open competition, takes it through new, open, save and
 * close, and exposes the window's commands. Opening, creating and closing all go through
 * CompetitionQueryAndSave. It asks whether to save and, on success, unhooks the competition and
 * sets it to null, so a new competition is assigned only after the old one is released. Assigning
 * the Competition property pushes that object into the setup controller, the participant-times
 * manager and the competition server, keeping them in step. Connection events, list-manager errors
 * and server state changes come back as dialogs or property notifications on the window's thread,
 * and closing the window writes caches and preferences.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Vitesse.Competition;
using Vitesse.Competition.Races;
using Vitesse.Competition.Races.MassStart;
using Vitesse.Competition.Races.PairsRace;
using Vitesse.Competition.Races.TeamRaces;
using Vitesse.Json;
using Vitesse.Lib;
using Vitesse.Reports;
using Vitesse.Server;
using Vitesse.SsrcApiAsync;
using Vitesse.UI;
using Vitesse.UI.Controllers;

namespace Vitesse
{
    /// <summary>
    /// Built once with the main window. It hooks the window's Loaded and Closing events and several
    /// singleton services, so its lifetime follows the window's.
    /// </summary>
    internal class AppController : UIController<MainWindow>, IOpenRecentController
    {
        private Connection Connection { get; set; }
        private ApiStatusBarController Status { get; set; }
        private GlobalListsManager GlobalLists { get; set; }
        /// <summary>
        /// Gets the current competition only through the Competition setter; it is created before
        /// any competition exists.
        /// </summary>
        private ParticipantTimesManager ParticipantTimes { get; set; }
        /// <summary>
        /// Set when the options window reports that the cache was cleared in this session; when
        /// true, Window_Closing skips writing the list cache.
        /// </summary>
        private bool CacheCleared { get; set; }

        private Competition.Competition competition;
        /// <summary>
        /// The setter relies on SetupController, ParticipantTimes and CompServer already existing,
        /// which holds because the constructor never assigns Competition. Assigning null, as
        /// CompetitionCleanup does, forwards null to all three but leaves the skater list's date
        /// unchanged.
        /// </summary>
        public Competition.Competition Competition 
        { 
            get { return competition; }
            private set
            {
                // Dependents are updated only when SetField reports a change, so assigning the
                // same object again does nothing.
                if (SetField(ref competition, value))
                {
                    SetupController.Competition = competition;
                    ParticipantTimes.Competition = competition;
                    CompServer.Competition = competition;
                    // The skater list's age classes follow the competition's season.
                    if (competition != null)
                        Data.Skaters.SkaterList.GetInstance().CompetitionDate = competition.StartDate;
                }
            }
        }
        public RecentFiles RecentCompetitions { get; private set; }
        public CompetitionSetupController SetupController { get; private set; }

        /// <summary>
        /// Order matters here: Status needs Connection, and both managers need Connection and
        /// Status. The Connected handler is attached before Window_Loaded calls Connect, so the
        /// first successful connection is caught.
        /// </summary>
        public AppController(MainWindow window) : base(window)
        {
            Connection = Connection.GetInstance();
            Connection.Connected += SsrcApi_Connected;
            Connection.Disconnected += SsrcApi_Disconnected;
            
            Status = new ApiStatusBarController(window.ApiStatusBar, Connection);

            GlobalLists = new GlobalListsManager(Connection, Status, window.Dispatcher);
            GlobalLists.SsrcUpdateCompleted += GlobalLists_SsrcUpdateCompleted;
            GlobalLists.SsrcUpdateError += GlobalLists_SsrcUpdateError;

            ParticipantTimes = new ParticipantTimesManager(Connection, Status, window.Dispatcher);
            ParticipantTimes.SsrcUpdateError += ParticipantTimes_SsrcUpdateError;

            RecentCompetitions = Preferences.GetInstance().RecentFiles;
            // Competition is still null at this point, so the setup controller starts without one
            // and receives it later through the Competition setter.
            SetupController = new CompetitionSetupController(Control.Setup, Competition);
            CompServer = CompServer.GetInstance();
            CompServer.ServerStateChanged += CompServer_ServerStateChanged;

            Control.Loaded += Window_Loaded;
            Control.Closing += Window_Closing;
            CommandsBind();
        }
        /// <summary>
        /// Runs after each fresh competition is assigned (load or new) and is paired with
        /// CompetitionCleanup, which removes the same two handlers. Running it twice on one
        /// competition would attach each handler twice. Precondition: Competition is non-null.
        /// </summary>
        private void CompetitionInit()
        {
            Competition.FileName.PathChanged += CompetitionFileName_PathChanged;
            Competition.PropertyChanged += Competition_PropertyChanged;
        }
        /// <summary>
        /// Handlers are removed before the reference is cleared, because after Competition = null
        /// there is no object left to unhook them from. Precondition: Competition is non-null.
        /// </summary>
        private void CompetitionCleanup()
        {
            Competition.FileName.PathChanged -= CompetitionFileName_PathChanged;
            Competition.PropertyChanged -= Competition_PropertyChanged;
            Competition = null;
        }
        /// <summary>
        /// Returns true only when the user picks a file and the write succeeds; cancelling returns
        /// false and leaves FileName as it was. Example: a competition with no Name and no Path is
        /// offered CompetitionDefaultName as the file name and the stored competition folder as the
        /// start folder. If that folder has since been deleted, the dialog gets no initial folder.
        /// </summary>
        private bool CompetitionSaveAs()
        {
            // Use name from currently open competition if available
            // otherwise use default name
            string defaultName = competition.FileName.Name == null ? CompetitionFileName.CompetitionDefaultName(competition) : competition.FileName.Name;
            // Default to directory from currently open file, or last opened file.
            string path = competition.FileName.Path == null ? Preferences.GetInstance().CompetitionPath : competition.FileName.Path;
            // Only pass the directory if it actually exists
            if (!System.IO.Directory.Exists(path)) { path = null; }

            // Create save-as dialog and set properties
            SaveFileDialog dialog = new SaveFileDialog();
            if (path != null) { dialog.InitialDirectory = path; }
            dialog.FileName = defaultName;
            dialog.AddExtension = true;
            dialog.DefaultExt = CompetitionFileName.FileExtension;
            dialog.Filter = CompetitionFileName.FileDialogFilter;
            dialog.FilterIndex = 1;
            dialog.CheckPathExists = true;
            // Prompt user to specify file
            bool? result = dialog.ShowDialog(Control);
            // If Save As prompted, and used did not cancel.
            if (result == true)
            {
                // Assign the user specified name.
                competition.FileName.FullName = dialog.FileName;
                // FileName now carries a name, so CompetitionSave takes its write branch instead
                // of calling back into this method.
                bool saved = CompetitionSave();
                // Added once the file is written: the recent list keeps only files on disk.
                Preferences.GetInstance().RecentFiles.Add(dialog.FileName);
                return saved;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Returns true on a successful write and false when writing throws. With no file name yet,
        /// it hands over entirely to CompetitionSaveAs and returns that result, which also covers
        /// the user cancelling.
        /// </summary>
        private bool CompetitionSave()
        {
            // If filename doesn't exist then do a save-as.
            if (competition.FileName.Name == null)
            {
                return CompetitionSaveAs();
            }
            // otherwise do the save, using the currently-known filename.
            else
            {
                try
                {
                    // The competition is written to a temporary file first, which then replaces
                    // the existing file.
                    string tempName = competition.FileName.FullName + ".tmp";
                    // FileMode.Create truncates any .tmp file left by an earlier attempt. The
                    // using block closes the stream before the replace or move, which need the
                    // file not to be held open.
                    using (System.IO.FileStream file = new System.IO.FileStream(tempName, System.IO.FileMode.Create))
                    {
                        CompetitionWriter writer = new CompetitionWriter(file);
                        writer.Write(competition);
                    }
                    // File.Replace needs the destination to exist, so the first save under a new
                    // name uses File.Move instead. The null third argument means no backup copy of
                    // the old file is kept.
                    if (System.IO.File.Exists(competition.FileName.FullName)) { System.IO.File.Replace(tempName, competition.FileName.FullName, null); }
                    else { System.IO.File.Move(tempName, competition.FileName.FullName); }

                    // Save track and other settings to preferences where they'll be used
                    // in the next new competition.
                    Preferences.GetInstance().TrackId = Competition.Track.Id;
                    // Reached only after the file is in place, so a failed write leaves these
                    // defaults as they were.
                    Preferences.GetInstance().TrackLocation = Competition.Track.Location;
                    Preferences.GetInstance().TrackVenue = Competition.Track.Venue;

                    Preferences.GetInstance().StartNumberLadies = Competition.Participants.RaceNumbers.StartLadies;
                    Preferences.GetInstance().StartNumberMen = Competition.Participants.RaceNumbers.StartMen;
                    // Default seed groups config
                    Preferences.GetInstance().DefaultSeedGroupMethod = Competition.DefaultSeedGroupsConfig.Method;
                    Preferences.GetInstance().DefaultSeedGroupSize = Competition.DefaultSeedGroupsConfig.Size;
                    Preferences.GetInstance().DefaultSeedGroupCount = Competition.DefaultSeedGroupsConfig.GroupCount;
                    // Default pairs config
                    Preferences.GetInstance().DefaultPairsInvert = Competition.DefaultPairsConfig.Invert;
                }
                catch (Exception ex)
                {
                    // Inform user of failure
                    InfoBox iBox = new InfoBox("Save Failed", "Unable to save competition", ex.Message);
                    iBox.Owner = Control;
                    iBox.ShowDialog();

                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns true when the current competition may be dropped: there is none, the user chose
        /// No, or the user chose Yes and the save succeeded. Whenever a competition was present and
        /// true is returned, CompetitionCleanup has already set Competition to null. Race setup
        /// windows that refuse to close, Cancel, or a failed save all return false and keep the
        /// competition.
        /// </summary>
        private bool CompetitionQueryAndSave()
        {
            if (competition != null)
            {
                // Close any open RaceSetups
                // having them in competition state is complex
                // apply/ok/save semantics would be needed.
                // of it gets to complex for the user to follow
                // so close all so that no potentially later
                // result canceling logic is needed.
                RaceSetupWindows setups = RaceSetupWindows.GetInstance();
                if (setups.Count > 0)
                {
                    bool openSetupsClosed = setups.CloseAll();
                    if (openSetupsClosed == false) { return false; }
                }

                bool result = false;
                // Cancel is the default result, so dismissing the box counts as Cancel. A
                // competition whose name is empty is shown as "Save changes to Competition?".
                MessageBoxResult saveCloseResult = MessageBox.Show(Control,
                        "Save changes to " + ((competition.Name.Equals(""))? "Competition" : competition.Name) + "?",
                        "Save and Continue",
                        MessageBoxButton.YesNoCancel,
                        MessageBoxImage.Question,
                        MessageBoxResult.Cancel);
                if (saveCloseResult == MessageBoxResult.Yes)
                {
                    result = CompetitionSave();
                }
                else if (saveCloseResult == MessageBoxResult.No)
                {
                    result = true;
                }
                else // Cancel or any other non specific result;
                {
                    result = false;
                }
                if (result == true)
                {
                    // Clean up competition events and bindings
                    CompetitionCleanup();
                }
                return result;
            }
            else
            {
                // There is no competition so clean
                return true;
            }
        }
        /// <summary>
        /// The current competition is closed by CompetitionQueryAndSave before any file is chosen.
        /// Cancelling the dialog or passing a missing path therefore leaves no competition open.
        /// When a path is passed, as OpenRecent_Execute does, the dialog is skipped.
        /// </summary>
        private void CompetitionOpen(string filepath = null)
        {
            if (CompetitionQueryAndSave())
            {
                // Null means the call came from the Open command; a path means it came from the
                // recent-files list.
                if (filepath == null)
                {
                    // No file was passed. Use a dialog.
                    OpenFileDialog dialog = new OpenFileDialog();
                    // Set the filter and default extension
                    dialog.AddExtension = true;
                    dialog.DefaultExt = CompetitionFileName.FileExtension;
                    dialog.Filter = CompetitionFileName.FileDialogFilter;
                    // Set filter index and the reopen the last opened directory.
                    dialog.FilterIndex = 1;
                    string path = Preferences.GetInstance().CompetitionPath;
                    if (System.IO.Directory.Exists(path))
                    {
                        dialog.InitialDirectory = path;
                    }
                    // Don't support multiple open.
                    dialog.Multiselect = false;
                    dialog.CheckPathExists = true;
                    bool? result = dialog.ShowDialog(Control);

                    // If the user chose a file, then continue.
                    if (result == true)
                    {
                        filepath = dialog.FileName;
                    }
                }
                else
                {
                    // A file was passed.
                    // Make sure that the file exists.
                    if (!System.IO.File.Exists(filepath))
                    {
                        InfoBox iBox = new InfoBox("Open Competition", "Unable to open file", filepath + " does not exist", true);
                        iBox.Owner = Control;
                        iBox.ShowDialog();
                        // The missing file is dropped from the recent list so it is not offered
                        // again.
                        RecentCompetitions.Remove(filepath);
                        return;
                    }
                }
                
                // If a file was selected/passed, load it.
                if (filepath != null) 
                {
                    CompetitionLoad(filepath);
                }
            }
        }
        /// <summary>
        /// If reading throws, the message is shown and Competition stays as it was, which after
        /// CompetitionOpen is null. No handlers are attached and the recent list is left untouched.
        /// </summary>
        private void CompetitionLoad(string filepath)
        {
            try
            {
                // FileShare.ReadWrite lets the file open even while another process holds it open
                // for writing.
                using (System.IO.FileStream file = new System.IO.FileStream(filepath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    CompetitionReader reader = new CompetitionReader(file);
                    // The Competition setter runs here and forwards the loaded object to its
                    // dependents before its file name is known.
                    Competition = reader.Read();
                }
                // Init runs only after a successful read, so each loaded or new competition gets
                // exactly one set of handlers, matched by CompetitionCleanup. It runs before
                // FullName is set, so the file's folder is remembered.
                CompetitionInit();
                Competition.FileName.FullName = filepath;
                // add file to recent list
                Preferences.GetInstance().RecentFiles.Add(filepath);
            }
            catch (Exception ex)
            {
                // Inform user of failure
                InfoBox iBox = new InfoBox("Load Failed", "Unable to load competition", ex.Message);
                iBox.Owner = Control;
                iBox.ShowDialog();
            }
        }
        private void CompetitionNew()
        {
            if (CompetitionQueryAndSave())
            {
                Competition = new Vitesse.Competition.Competition();
                CompetitionInit();
            }
        }
        /// <summary>
        /// Keeps the stored folder used by the open and save dialogs in step with where the
        /// competition file now lives.
        /// </summary>
        private void CompetitionFileName_PathChanged(string newPath)
        {
            Preferences.GetInstance().CompetitionPath = newPath;
        }
        /// <summary>
        /// Only StartDate changes are forwarded; every other property change is ignored here.
        /// </summary>
        void Competition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Competition.StartDate))
                Data.Skaters.SkaterList.GetInstance().CompetitionDate = Competition.StartDate;
        }
        private CompServer CompServer { get; set; }
        /// <summary>
        /// Reads straight through to CompServer, so nothing is cached here. The setter raises the
        /// notification itself, in addition to any raised by the server's own state event.
        /// </summary>
        public bool ServerEnabled
        {
            get { return CompServer.Enabled; }
            set
            {
                CompServer.Enabled = value;
                OnPropertyChanged("ServerEnabled");
            }
        }
        /// <summary>
        /// Raises the same notification when the server changes state on its own, so bindings on
        /// ServerEnabled follow the server and not just this setter.
        /// </summary>
        private void CompServer_ServerStateChanged(CompServer sender, bool isEnabled)
        {
            OnPropertyChanged("ServerEnabled");
        }
        /// <summary>
        /// The cache is read before connecting, so the lists are available from disk whether or not
        /// the connection succeeds.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Read cached lists
            GlobalLists.ReadCache();
            // Connect to the ssrc api server
            Connection.Connect();
        }
        /// <summary>
        /// The competition question comes first, so cancelling it stops the close before any cache
        /// or preference is written.
        /// </summary>
        void Window_Closing(object sender, CancelEventArgs e)
        {
            // Check for unsaved competition
            if (Competition != null)
            {
                if (!CompetitionQueryAndSave())
                {
                    // Cancel close command
                    e.Cancel = true;
                    return;
                }
            }

            // Write cached lists
            if (!CacheCleared) { GlobalLists.WriteCache(); }
            // Persist preferences in case we crash later
            Preferences.GetInstance().Save();
            // Save the import skating format data
            Vitesse.Competition.Skaters.ImportFormats.GetInstance().Save();
        }

        private void Options_CacheCleared()
        {
            CacheCleared = true;
        }
        #region Api Event Handling
        /// <summary>
        /// A new UpdateCheck is made on every Connected event, so each reconnect repeats the
        /// version check.
        /// </summary>
        private void SsrcApi_Connected()
        {
            // Check for an updated client version and notify the user.
            UpdateCheck updateCheck = new UpdateCheck(Connection, Control.Dispatcher);
            updateCheck.GetLatestVersion();
        }
        private void SsrcApi_Disconnected()
        {
        }
        /// <summary>
        /// For the SsrcApi error type. Retreive errors drop the connection without a dialog,
        /// Cancelled errors are ignored, and every other type shows a box with info as its title
        /// and as the start of its message.
        /// </summary>
        private void HandleApiError(Vitesse.SsrcApi.ApiError error, string info)
        {
            if (error.Error == Vitesse.SsrcApi.ApiError.ErrorType.Retreive)
            {
                // Treat retreive errors as including an invalid http response. There could
                // be condtions that could cause response errors in the absence of a 
                // connectivity problem. Retreieve errors are the main thing we get wind of.
                Connection.Disconnect();
            }
            else if (error.Error != Vitesse.SsrcApi.ApiError.ErrorType.Cancelled)
            {
                // Skip showing the error types as a separate section for broader
                // end user usefulness.
                InfoBox iBox = new InfoBox(info, info + " update failed", error.ErrorInfo);
                iBox.Owner = Control;
                iBox.ShowDialog();
            }
        }
        /// <summary>
        /// Same rules as the overload above, for the separate ApiError type from SsrcApiAsync.
        /// </summary>
        private void HandleApiError(Vitesse.SsrcApiAsync.ApiError error, string info)
        {
            if (error.Error == Vitesse.SsrcApiAsync.ApiError.ErrorType.Retreive)
            {
                // Treat retreive errors as including an invalid http response. There could
                // be condtions that could cause response errors in the absence of a 
                // connectivity problem. Retreieve errors are the main thing we get wind of.
                Connection.Disconnect();
            }
            else if (error.Error != Vitesse.SsrcApiAsync.ApiError.ErrorType.Cancelled)
            {
                // Skip showing the error types as a separate section for broader
                // end user usefulness.
                InfoBox iBox = new InfoBox(info, info + " update failed", error.ErrorInfo);
                iBox.Owner = Control;
                iBox.ShowDialog();
            }
        }

        /// <summary>
        /// Invoke runs the handler on the window's thread, where an InfoBox owned by Control must
        /// be created. The raising code waits until the dialog is closed.
        /// </summary>
        private void GlobalLists_SsrcUpdateError(GlobalListsManager.SsrcUpdateErrorArgs args)
        {
            Control.Dispatcher.Invoke(() =>
                {
                    HandleApiError(args.Error, args.List);
                }
            );
        }
        /// <summary>
        /// Completion needs no action here.
        /// </summary>
        private void GlobalLists_SsrcUpdateCompleted() { }
        /// <summary>
        /// Works like GlobalLists_SsrcUpdateError, with args.Info used where args.List is used
        /// there.
        /// </summary>
        private void ParticipantTimes_SsrcUpdateError(ParticipantTimesManager.SsrcUpdateErrorArgs args)
        {
            Control.Dispatcher.Invoke(() =>
                {
                    HandleApiError(args.Error, args.Info);
                }
            );

        }
        #endregion
        /// <summary>
        /// Keeps only pairs, mass start and team races, the same filter PairsReport_Execute uses.
        /// participants=true (from JsonAll) is passed through to the controller.
        /// JsonPairs_CanExecute only checks that any race exists, and JsonAll may run with no
        /// races, so this list can be empty.
        /// </summary>
        private void JsonPairsSave(bool participants = false)
        {
            List<Race> races = new List<Race>();
            foreach (Race race in Competition.Races)
            {
                if ((race is PairsRace) ||
                    (race is MassStartRace) ||
                    (race is TeamRace))
                {
                    races.Add(race);
                }
            }
            RaceReportSetup raceReportSetup = new RaceReportSetup();
            // The controller is only constructed and not used again here; the dialog it was given
            // is what is shown next.
            JsonexPairsSetupController controller = new JsonexPairsSetupController(raceReportSetup, Competition, races, participants);
            raceReportSetup.Owner = Control;
            raceReportSetup.ShowDialog();
        }

        /// <summary>
        /// Exposed for binding from the window and assigned once, in CommandsBind during
        /// construction.
        /// </summary>
        public RelayCommand OpenRecentCommand { get; private set; }
        public RelayCommand PairsReportCommand { get; private set; }
        public RelayCommand ParticipantsReportCommand { get; private set; }
        public RelayCommand SeedTimesReportCommand { get; private set; }
        public RelayCommand FinishLynxPplCommand { get; private set; }
        public RelayCommand JsonParticipantsCommand { get; private set; }
        public RelayCommand JsonPairsCommand { get; private set; }
        public RelayCommand JsonAllCommand { get; private set; }
        public RelayCommand InfoPRsCommand { get; private set; }
        public RelayCommand InfoSBsCommand { get; private set; }
        public RelayCommand AboutCommand { get; private set; }
        public RelayCommand OptionsCommand { get; private set; }
        public RelayCommand OptionsExportCommand { get; private set; }
        public RelayCommand OptionsImportCommand { get; private set; }
        public RelayCommand ServerSettingsCommand { get; private set; }

        /// <summary>
        /// File commands use WPF routed ApplicationCommands bound on the window, so menu items or
        /// their standard key gestures reach these handlers. The remaining commands are
        /// RelayCommand properties.
        /// </summary>
        private void CommandsBind()
        {
            CommandBinding c = new CommandBinding(ApplicationCommands.New, New_Executed);
            Control.CommandBindings.Add(c);
            c = new CommandBinding(ApplicationCommands.Open, Open_Executed);
            Control.CommandBindings.Add(c);
            // Save and SaveAs share Save_CanExecute: both need only an open competition.
            c = new CommandBinding(ApplicationCommands.Save, Save_Executed, Save_CanExecute);
            Control.CommandBindings.Add(c);
            c = new CommandBinding(ApplicationCommands.SaveAs, SaveAs_Executed, Save_CanExecute);
            Control.CommandBindings.Add(c);

            // Null is passed where no can-execute check is supplied.
            OpenRecentCommand = new RelayCommand(OpenRecent_Execute, null);
            PairsReportCommand = new RelayCommand(PairsReport_Execute, PairsReport_CanExecute);
            ParticipantsReportCommand = new RelayCommand(ParticipantsReport_Execute, ParticipantsReport_CanExecute);
            SeedTimesReportCommand = new RelayCommand(SeedTimesReport_Execute, SeedTimesReport_CanExecute);
            FinishLynxPplCommand = new RelayCommand(FinishLynxPpl_Execute, FinishLynxPpl_CanExecute);
            JsonParticipantsCommand = new RelayCommand(JsonParticipants_Execute, JsonParticipants_CanExecute);
            JsonPairsCommand = new RelayCommand(JsonPairs_Execute, JsonPairs_CanExecute);
            JsonAllCommand = new RelayCommand(JsonAll_Execute, JsonAll_CanExecute);
            InfoPRsCommand = new RelayCommand(InfoPRs_Execute, Info_CanExecute);
            InfoSBsCommand = new RelayCommand(InfoSBs_Execute, Info_CanExecute);
            AboutCommand = new RelayCommand(About_Execute, null);
            OptionsCommand = new RelayCommand(Options_Execute, null);
            OptionsExportCommand = new RelayCommand(OptionsExport_Execute, null);
            OptionsImportCommand = new RelayCommand(OptionsImport_Execute, null);
            ServerSettingsCommand = new RelayCommand(ServerSettings_Execute, null);
        }

        private void New_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CompetitionNew();
        }
        private void Open_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CompetitionOpen();
        }
        private void Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (Competition != null);
        }
        private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CompetitionSave();
        }
        private void SaveAs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CompetitionSaveAs();
        }
        /// <summary>
        /// A recent-file entry passes its path as the command parameter; a parameter that is not a
        /// string is ignored.
        /// </summary>
        private void OpenRecent_Execute(object p)
        {
            if (p is string filename)
            {
                CompetitionOpen(filename);
            }
        }
        /// <summary>
        /// Same race filter as JsonPairsSave; the controller gets only those races.
        /// </summary>
        private void PairsReport_Execute(object p)
        {
            List<Race> races = new List<Race>();
            foreach (Race race in Competition.Races)
            {
                if ((race is PairsRace) ||
                    (race is MassStartRace) ||
                    (race is TeamRace))
                {
                    races.Add(race);
                }
            }
            RaceReportSetup raceReportSetup = new RaceReportSetup();
            PairsReportSetupController controller = new PairsReportSetupController(raceReportSetup, Competition, races);
            raceReportSetup.Owner = Control;
            raceReportSetup.ShowDialog();
        }
        /// <summary>
        /// Counts all races, not only the kinds the report keeps, so the report can open with an
        /// empty race list.
        /// </summary>
        private bool PairsReport_CanExecute(object p)
        {
            return ((Competition != null) &&
                    (Competition.Races.Count > 0));
        }
        private void ParticipantsReport_Execute(object p)
        {
            ParticipantsReportWriter writer = new ParticipantsReportWriter(Competition);
            writer.Save();
        }
        /// <summary>
        /// Like the seed times, FinishLynx, JSON participants and PR/SB commands, this needs a
        /// competition with at least one participant.
        /// </summary>
        private bool ParticipantsReport_CanExecute(object p)
        {
            return ((Competition != null) &&
                    (Competition.Participants.Count > 0));
        }
        private void SeedTimesReport_Execute(object p)
        {
            SeedTimesReportSetup seedTimesSetup = new SeedTimesReportSetup();
            SeedTimesReportSetupController controller = new SeedTimesReportSetupController(seedTimesSetup, Competition);
            seedTimesSetup.Owner = Control;
            seedTimesSetup.ShowDialog();
        }
        private bool SeedTimesReport_CanExecute(object p)
        {
            return ((Competition != null) &&
                    (Competition.Participants.Count > 0));
        }
        private void FinishLynxPpl_Execute(object p)
        {
            Vitesse.Export.FinishLynx.LynxPpl writer = new Vitesse.Export.FinishLynx.LynxPpl(Competition);
            writer.Save();
        }
        private bool FinishLynxPpl_CanExecute(object p)
        {
            return ((Competition != null) &&
                    (Competition.Participants.Count > 0));
        }
        private void JsonParticipants_Execute(object p)
        {
            Vitesse.Export.Json.JsonexParticipantsWriter writer = new Vitesse.Export.Json.JsonexParticipantsWriter(Competition);
            writer.Save();
        }
        private bool JsonParticipants_CanExecute(object p)
        {
            return ((Competition != null) &&
                    (Competition.Participants.Count > 0));
        }
        private void JsonPairs_Execute(object p)
        {
            JsonPairsSave(participants: false);
        }
        private bool JsonPairs_CanExecute(object p)
        {
            return ((Competition != null) &&
                    (Competition.Races.Count > 0));
        }
        private void JsonAll_Execute(object p)
        {
            JsonPairsSave(participants: true);
        }
        /// <summary>
        /// Enabled when either part exists. Example: 10 participants and 0 races enables this,
        /// while JsonPairs stays disabled.
        /// </summary>
        private bool JsonAll_CanExecute(object p)
        {
            return ((Competition != null) &&
                    ((Competition.Participants.Count > 0) ||
                     (Competition.Races.Count > 0)));
        }
        private void InfoPRs_Execute(object p)
        {
            PRsReportWriter writer = new PRsReportWriter(Competition);
            writer.Save();
        }
        private void InfoSBs_Execute(object p)
        {
            SBsReportWriter writer = new SBsReportWriter(Competition);
            writer.Save();
        }
        /// <summary>
        /// Shared by the PR and SB commands.
        /// </summary>
        private bool Info_CanExecute(object p)
        {
            return ((Competition != null) &&
                    (Competition.Participants.Count > 0));
        }
        private void About_Execute(object p)
        {
            AboutWindow win = new AboutWindow();
            win.Owner = Control;
            win.ShowDialog();
        }
        /// <summary>
        /// A new window and controller are made each time. The CacheCleared subscription is what
        /// sets the flag read in Window_Closing.
        /// </summary>
        private void Options_Execute(object p)
        {
            OptionsWindow win = new OptionsWindow();
            OptionsWindowController controller = new OptionsWindowController(win);
            controller.CacheCleared += Options_CacheCleared;
            win.Owner = Control;
            win.ShowDialog(); 
        }
        private void OptionsExport_Execute(object p)
        {
            Options.ImportExport.Export(Control);
        }
        private void OptionsImport_Execute(object p)
        {
            Options.ImportExport.Import(Control);
        }
        /// <summary>
        /// Modal and owned by the main window, like the other dialogs opened here.
        /// </summary>
        private void ServerSettings_Execute(object p)
        {
            CompServSetup win = new CompServSetup();
            CompServSetupController controller = new CompServSetupController(win);
            win.Owner = Control;
            win.ShowDialog();
        }
    }
}
