/*
 * Drives a dialog that matches skater rows, pasted from the clipboard or read from a text file,
 * against known skaters and then imports them. The rows live in an ImportedParticipants
 * collection; a source selector, drag-and-drop onto the grid and a potential-match popup each
 * assign a skater to the grid's selected or dropped row. Most such assignments then move the grid
 * to the next unmatched row. The import format is held by ImportFormats.GetInstance(), and the
 * family-name-first choice is kept in a static so the next dialog opens with it. Closing the
 * window reports through DialogResult whether an import ran.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Vitesse.Competition.Skaters;
using Vitesse.Data.Skaters;
using Vitesse.Lib;

namespace Vitesse.UI.Controllers
{
    class ParticipantImportController : UIController<ParticipantImport>, ISkaterImportGridController
    {
        /// <summary>
        /// Static, so it outlives this dialog; null until the user or a format change sets it, in
        /// which case the collection's own default is kept.
        /// </summary>
        static bool? FamilyNameFirstPrev	{ get; set; }

        public ParticipantImportController(ParticipantImport control, Competition.Competition competition)
            : base(control)
        {
            Matches = new ImportedParticipants(competition);
            // Must run after Matches is created, because the remembered choice is applied to the
            // new collection.
            if (FamilyNameFirstPrev.HasValue)
            {
                Matches.FamilyNameFirst = FamilyNameFirstPrev.Value;
            }
            SkatersController = new AllSkatersImportSourceSelectorController(control.Skaters);
            SkatersController.SkaterSelected += new AllSkatersImportSourceSelectorController.SkaterSelectedHandler(SkatersController_SkaterSelected);
            Control.Imports.ImportMatchDropped += new SkaterImportGrid.ImportMatchDroppedHandler(Imports_ImportMatchDropped);
            Control.Closing += new CancelEventHandler(Window_Closing);
            CommandsBind();
        }

        /// <summary>
        /// Set by DoImport, so Cancel after an Import command still closes with a true
        /// DialogResult.
        /// </summary>
        private bool importDone = false;

        public ImportedParticipants Matches			{ get; private set; }

        public AllSkatersImportSourceSelectorController SkatersController { get; private set; }

        public ImportedMatches<SkaterListEntry>.SourceFilterType SourceFilter
        {
            get { return Matches.SourceFilter; }
            // Keeps the source selector's gender filter in step with the row filter: Ladies gives
            // Male false, Men gives true, and any other filter gives null.
            set
            {
                Matches.SourceFilter = value;
                switch (value)
                {
                case ImportedMatches<SkaterListEntry>.SourceFilterType.Ladies:
                    SkatersController.Male = false;
                    break;
                case ImportedMatches<SkaterListEntry>.SourceFilterType.Men:
                    SkatersController.Male = true;
                    break;
                default:
                    SkatersController.Male = null;
                    break;
                }
            }
        }

        public Visibility SourceFilterVisibility
        {
            get { return Visibility.Visible; }
        }

        public bool ShowRaceNumber
        {
            // Read from the current participants format, so its value changes whenever
            // ImportFormat is replaced.
            get { return ImportFormat.ColumnPresent(ImportFormat.ColumnType.RaceNumber); }
        }

        public string Header	{ get { return "Import Skaters"; } }

        private void SkatersController_SkaterSelected(SkaterListEntry skater)
        {
            if (skater != null)
            {
                SetMatch(skater);
            }
        }

        public bool FamilyNameFirst
        {
            get { return Matches.FamilyNameFirst; }
            set
            {
                Matches.FamilyNameFirst = value;
                // Remembered statically so the next dialog starts with this order.
                FamilyNameFirstPrev = value;
            }
        }

        public ImportFormat ImportFormat
        {
            get { return ImportFormats.GetInstance().ParticipantsFormat; }
            set
            {
                ImportFormats f = ImportFormats.GetInstance();
                if (f.ParticipantsFormat != value)
                {
                    // Captured before the swap, because ShowRaceNumber reads the format that is
                    // about to be replaced.
                    bool prevShowRaceNumber = ShowRaceNumber;
                    f.ParticipantsFormat = value;
                    Matches.Format = value;
                    // The new format's name order becomes the remembered default for later
                    // dialogs.
                    FamilyNameFirstPrev = value.FamilyNameFirst;
                    OnPropertyChanged("ImportFormat");
                    OnPropertyChanged("FamilyNameFirst");
                    // The grid column is toggled only when visibility flips, e.g. from a format
                    // without a race number column to one with it.
                    if (prevShowRaceNumber != ShowRaceNumber)
                    {
                        OnPropertyChanged("ShowRaceNumber");
                        Control.Imports.GridShowRaceNumber(ShowRaceNumber);
                    }
                }
            }
        }

        public ImportFormats ImportFormats
        {
            get { return Competition.Skaters.ImportFormats.GetInstance(); }
        }

        public bool IsUnmatched(object o)
        {
            ImportedMatch<SkaterListEntry> match = o as ImportedMatch<SkaterListEntry>;
            // Non-match objects count as matched, so only real unmatched rows test true.
            return match != null && !match.MatchIsSet;
        }

        void MatchAll(bool recheck = false)
        {
            // Counted before matching so the cursor choice below can tell a first pass from a
            // later one.
            int	preMatched	= Matches.MatchedCount;
            Matches.MatchAll(recheck);
            // On a recheck or when nothing was matched before, the cursor jumps to the first
            // unmatched row; otherwise it stays put unless the selected row is now matched. For
            // example, with 3 rows already matched and no recheck, a newly matched selected row
            // moves on to the next unmatched one.
            if (recheck || preMatched == 0)
            {
                Control.Imports.UnmatchedFirst();
            }
            else
            {
                ImportedMatch<SkaterListEntry> current = Control.Imports.SelectedMatch as ImportedMatch<SkaterListEntry>;
                if (current != null && current.MatchIsSet)
                {
                    Control.Imports.UnmatchedNext();
                }
            }
        }

        void SetMatch(SkaterListEntry skater)
        {
            // With no selected row, or one that is not a skater match, the chosen skater is
            // ignored.
            if (Control.Imports.SelectedMatch != null)
            {
                ImportedMatch<SkaterListEntry> match = Control.Imports.SelectedMatch as ImportedMatch<SkaterListEntry>;
                if (match != null)
                {
                    match.MatchSet(skater, Matches.ExistingMatch);
                    Control.Imports.UnmatchedNext();
                }
            }
        }

        void DoImport()
        {
            Matches.DoImport();
            importDone = true;
        }

        void Imports_ImportMatchDropped(object row, object item)
        {
            // Unlike SetMatch, a drop does not move the cursor to the next unmatched row.
            ImportedMatch<SkaterListEntry>  match = row as ImportedMatch<SkaterListEntry>;
            SkaterListEntry                 skater = item as SkaterListEntry;
            if (match != null && skater != null)
            {
                match.MatchSet(skater, Matches.ExistingMatch);
            }
        }

        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs for every close, whether from OK, Cancel or the window frame.
            Control.DialogResult = importDone;
        }

        public RelayCommand CancelCommand			{ get; private set; }
        public RelayCommand OKCommand				{ get; private set; }
        public RelayCommand ImportsClearCommand		{ get; private set; }
        public RelayCommand MatchCommand			{ get; private set; }
        public RelayCommand ClearMatchCommand		{ get; private set; }
        public RelayCommand ImportCommand			{ get; private set; }
        public RelayCommand ShowPotentialCommand    { get; private set; }
        public RelayCommand FormatEditCommand       { get; private set; }
        public RelayCommand FileImportCommand       { get; private set; }

        private void CommandsBind()
        {
            CancelCommand = new RelayCommand(Cancel_Execute);
            OKCommand = new RelayCommand(OK_Execute);
            ImportsClearCommand = new RelayCommand(ImportsClear_Execute);
            MatchCommand = new RelayCommand(Match_Execute);
            ClearMatchCommand = new RelayCommand(ClearMatch_Execute);
            ImportCommand = new RelayCommand(Import_Execute);
            ShowPotentialCommand = new RelayCommand(ShowPotential_Execute);
            FormatEditCommand = new RelayCommand(FormatEdit_Execute);
            FileImportCommand = new RelayCommand(FileImport_Execute);
            Control.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, Paste_Execute, Paste_CanExecute));
            Control.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, Copy_Execute));
            // Cut only copies; nothing is removed from the grid.
            Control.CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, Copy_Execute));
        }

        private void Cancel_Execute(object sender)
        {
            Control.Close();
        }

        private void OK_Execute(object sender)
        {
            // Cancel is the default button, so only an explicit OK lets the import go ahead with
            // unmatched rows.
            if (Matches.UnmatchedPresent &&
                MessageBox.Show("Unmatched skaters present.  Continue?", "Import Participants", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) != MessageBoxResult.OK)
            {
                return;
            }
            DoImport();
            Control.Close();
        }

        private void ImportsClear_Execute(object p)
        {
            bool clearMatches = false;
            // A true parameter clears only the matches and keeps the rows; false, null or a
            // non-bool clears all rows.
            if (p is bool)
            {
                clearMatches = (bool)p;
            }
            if (clearMatches)
            {
                Matches.ClearMatches();
            }
            else
            {
                Matches.Clear();
            }
        }

        private void Match_Execute(object p)
        {
            bool recheck = false;
            if (p is bool)
            {
                // A non-bool or missing parameter means a normal pass with no recheck.
                recheck = (bool)p;
            }
            MatchAll(recheck);
        }

        public void ClearMatch_Execute(object p)
        {
            ImportedMatch<SkaterListEntry> match = p as ImportedMatch<SkaterListEntry>;
            if (match != null)
            {
                match.MatchClear();
            }
        }

        private void Import_Execute(object p)
        {
            DoImport();
        }

        private void ShowPotential_Execute(object p)
        {
            SkaterImportGrid.PotentialInfo info = p as SkaterImportGrid.PotentialInfo;
            if (info != null)
            {
                ImportedMatch<SkaterListEntry> match = info.SelectedMatch as ImportedMatch<SkaterListEntry>;
                if (match != null)
                {
                    PotentialSelection  win = new PotentialSelection();
                    PotentialSelectionController<SkaterListEntry> con = new PotentialSelectionController<SkaterListEntry>(win, match.Potential);
                    win.Owner = Control;
                    // The popup opens at the screen point supplied by the grid.
                    win.Top = info.Location.Y;
                    win.Left = info.Location.X;
				    win.Title = match.Name;
                    // Only a confirmed choice is applied; closing the popup any other way leaves
                    // the row as it was.
                    if (win.ShowDialog() == true)
                    {
					    match.MatchSet(con.Selected, Matches.ExistingMatch);
					    Control.Imports.UnmatchedNext();
                    }
                }
            }
        }

        private void Paste_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            string  t = PasteHelper.GetText();
            Matches.Paste(t);
            Control.Imports.UnmatchedFirst();
            // Handled so the routed paste does not go on to other handlers.
            e.Handled = true;
        }

        private void Paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Reads the clipboard each time it is queried, so Paste is enabled only while it holds
            // non-blank text.
            e.CanExecute = !string.IsNullOrWhiteSpace(PasteHelper.GetText());
        }

        private void Copy_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // Each unmatched row becomes one "name, tab, IOC" line ending in CR LF; with none, an
            // empty string is placed on the clipboard.
            IEnumerable<ImportedMatch<SkaterListEntry>> unmatched = Matches.UnmatchedSkaters(false);
            string  s = "";
            foreach (ImportedMatch<SkaterListEntry> line in unmatched)
            {
                s += line.Name + "\t" + line.IOC + "\r\n";
            }
            Infragistics.Windows.Helpers.ClipboardHelper.SetText(s);
        }

        private void FormatEdit_Execute(object p)
        {
            ImportFormatsEditor    win = new ImportFormatsEditor();
            ImportFormatsEditorController con = new ImportFormatsEditorController(win, ImportFormats.GetInstance().ParticipantsFormat);
            win.Owner = Control;
            win.ShowDialog();
            // The chosen format is applied only if the editor returned one; assigning the property
            // also handles the change notices.
            ImportFormat selected = win.SelectedFormat as ImportFormat;
            if (selected != null)
            {
                ImportFormat = selected;
            }
        }

        private void FileImport_Execute(object p)
        {
            try
            {
                string              line;
                TextFile            file = new TextFile();
                System.IO.StreamReader    reader = file.ReaderOpen(Control);
                // Null means no file was opened, and nothing changes.
                if (reader != null)
                {
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Pasted one line at a time, so each file line is handled like a pasted
                        // line.
                        Matches.Paste(line);
                    }
                    file.ReaderClose();
                    Control.Imports.UnmatchedFirst();
                }
            }
            catch (Exception ex)
            {
                InfoBox infobox = new InfoBox("Import Failed", "Unable to import from file", ex.Message);
                infobox.Owner = Control;
                infobox.ShowDialog();
                // Any failure discards all rows, including those pasted from the file before the
                // error.
                Matches.Clear();
            }
        }
    }
}
