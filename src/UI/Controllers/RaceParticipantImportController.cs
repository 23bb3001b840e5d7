/*
 * Runs the dialog that imports participants into one race. Rows come from pasted text or a text
 * file. They are matched to the race's source participants automatically, by picking in the source
 * selector, by dropping a participant on a row, or through a potential-match popup. OK performs
 * the import and closes the dialog. The parsing format is shared through the ImportFormats
 * singleton, and the family-name-first choice is kept in a static property so a later dialog
 * starts with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Vitesse.UI.Controllers
{
    using Competition;
    using Competition.Skaters;
    using Competition.Races;
    using Lib;

    internal class RaceParticipantImportController : UIController<ParticipantImport>, ISkaterImportGridController
    {
        #region Properties
        public ImportedRaceParticipants Matches { get; private set; }
        public ParticipantsImportSourceSelectorController SkatersController { get; private set; }

        public RaceParticipantImportController(ParticipantImport control, Race race) : base(control)
        {
            Matches = new ImportedRaceParticipants(race);
            // A value remembered from an earlier dialog overrides the default held by Matches;
            // until one is set it stays null and Matches keeps its own setting.
            if (FamilyNameFirstPrev != null)
                Matches.FamilyNameFirst = FamilyNameFirstPrev.Value;

            // The selector lists Matches.Source, and its SkaterSelected event sets the match of
            // the currently selected import row.
            SkatersController = new ParticipantsImportSourceSelectorController(control.Skaters, Matches.Source);
            SkatersController.SkaterSelected += SkatersController_SkaterSelected;

            // Dropping a participant onto an import row sets that row's match directly.
            Control.Imports.ImportMatchDropped += Imports_ImportMatchDropped;

            CommandsBind();
        }

        #region ISkaterImportGridController Properties
        public ImportedMatches<Participant>.SourceFilterType SourceFilter
        {
            get { return Matches.SourceFilter; }
            set { ;}
        }

        public Visibility SourceFilterVisibility
        {
            get { return Visibility.Collapsed; }
        }

        public bool ShowRaceNumber
        {
            // Follows the current races format, so it can change when ImportFormat is assigned.
            get { return ImportFormat.ColumnPresent(ImportFormat.ColumnType.RaceNumber); }
        }

        public string Header
        {
            get { return "Import Race Participants"; }
        }
        #endregion
        #endregion

        #region Methods
        private void SkatersController_SkaterSelected(Participant skater)
        {
            if (skater != null)
                SetMatch(skater);
        }

        public bool IsUnmatched(object o)
        {
            ImportedMatch<Participant> im = o as ImportedMatch<Participant>;
            // True only for a participant match row whose match is not set; any other object
            // returns false.
            return (im != null && !im.MatchIsSet);
        }
        #endregion

        #region Data
        public bool FamilyNameFirst
        {
            get { return Matches.FamilyNameFirst; }
            set
            {
                // Writing updates both the current import and the static value that later dialogs
                // start from.
                Matches.FamilyNameFirst = value;
                FamilyNameFirstPrev = value;
            }
        }

        /// <summary>
        /// Static, so shared by every instance; null until the user or a format change sets it.
        /// </summary>
        static private bool? FamilyNameFirstPrev { get; set; }

        public ImportFormat ImportFormat
        {
            get { return ImportFormats.GetInstance().RacesFormat; }
            set
            {
                ImportFormats loc_formats = ImportFormats.GetInstance();
                if (loc_formats.RacesFormat != value)
                {
                    // ShowRaceNumber is read before and after the change so that the grid column
                    // is toggled only when its value actually flips.
                    bool prevShowRaceNumber = ShowRaceNumber;
                    loc_formats.RacesFormat = value;
                    // The new format is stored in the shared ImportFormats, given to Matches, and
                    // its own family-name-first value becomes the remembered default.
                    Matches.Format = value;
                    FamilyNameFirstPrev = value.FamilyNameFirst;
                    OnPropertyChanged("ImportFormat");
                    OnPropertyChanged("FamilyNameFirst");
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
            get { return ImportFormats.GetInstance(); }
        }
        #endregion Data

        #region Commands
        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand OKCommand { get; private set; }
        public RelayCommand ImportsClearCommand { get; private set; }
        public RelayCommand MatchCommand { get; private set; }
        public RelayCommand ClearMatchCommand { get; private set; }
        public RelayCommand ImportCommand { get; private set; }
        public RelayCommand ShowPotentialCommand { get; private set; }
        public RelayCommand FormatEditCommand { get; private set; }
        public RelayCommand FileImportCommand { get; private set; }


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
            Control.CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, Copy_Execute));
        }

        private void Cancel_Execute(object sender)
        {
            Control.DialogResult = false;
            Control.Close();
        }

        private void OK_Execute(object sender)
        {
            // With unmatched rows left the user must confirm; Cancel is the default, and any
            // answer other than OK keeps the dialog open without importing.
            if (Matches.UnmatchedPresent)
            {
                MessageBoxResult r = MessageBox.Show("Unmatched skaters present.  Continue?",
                   "Import Participants",
                   MessageBoxButton.OKCancel,
                   MessageBoxImage.Question,
                   MessageBoxResult.Cancel);
                if (r != MessageBoxResult.OK)
                    return;
            }
            Matches.DoImport();
            Control.DialogResult = true;
            Control.Close();
        }

        private void ImportsClear_Execute(object p)
        {
            bool clear_matches = false;
            // A true parameter clears only the matches and keeps the rows; anything else,
            // including null, clears the rows.
            if (p is bool) clear_matches = (bool)p;

            if (clear_matches)
                Matches.ClearMatches();
            else
                Matches.Clear();
        }

        private void Match_Execute(object p)
        {
            bool recheck = false;
            if (p is bool) recheck = (bool)p;

            MatchAll(recheck);
        }
        private void MatchAll(bool recheck = false)
        {
            // The matched count taken before matching decides where the grid selection moves
            // afterwards.
            int matched_count = Matches.MatchedCount;

            Matches.MatchAll(recheck);

            // After a recheck, or when nothing had been matched before, selection jumps to the
            // first unmatched row; otherwise it moves on only if the selected row is now matched.
            // With 5 rows matched before and no recheck, a selected row that is still unmatched
            // stays selected.
            if (recheck || matched_count == 0)
                Control.Imports.UnmatchedFirst();
            else
            {
                var m = Control.Imports.SelectedMatch as ImportedMatch<Participant>;
                if (m != null && m.MatchIsSet)
                    Control.Imports.UnmatchedNext();
            }
        }

        public void ClearMatch_Execute(object p)
        {
            var m = p as ImportedMatch<Participant>;
            if (m != null)
                m.MatchClear();
        }

        private void SetMatch(Participant skater)
        {
            // Nothing happens when no import row is selected or the selection is not a participant
            // match; after a match the grid moves to the next unmatched row.
            if (Control.Imports.SelectedMatch != null)
            {
                var m = Control.Imports.SelectedMatch as ImportedMatch<Participant>;
                if (m != null)
                {
                    m.MatchSet(skater, Matches.ExistingMatch, false);

                    Control.Imports.UnmatchedNext();
                }
            }
        }

        private void Import_Execute(object p)
        {
            Matches.DoImport();
        }

        private void Imports_ImportMatchDropped(object row, object item)
        {
            var match = row as ImportedMatch<Participant>;
            var skater = item as Participant;
            if (match != null && skater != null)
                match.MatchSet(skater, Matches.ExistingMatch, false);
        }

        private void ShowPotential_Execute(object p)
        {
            // The grid supplies the selected row and a location; the popup is owned by this dialog
            // and opened at that location, titled with the row's name.
            SkaterImportGrid.PotentialInfo info = p as SkaterImportGrid.PotentialInfo;
            if (info != null)
            {
                ImportedMatch<Participant> match = info.SelectedMatch as ImportedMatch<Participant>;
                if (match != null)
                {
                    PotentialSelection wnd = new PotentialSelection();
                    PotentialSelectionController<Participant> controller = new PotentialSelectionController<Participant>(wnd, match.Potential);

                    wnd.Owner = Control;
                    wnd.Top = info.Location.Y;
                    wnd.Left = info.Location.X;

                    wnd.Title = match.Name;
                    // ShowDialog returns a nullable bool, so only an explicit true applies the
                    // chosen candidate; any other result leaves the row unchanged.
                    if (wnd.ShowDialog() == true)
                    {
                        match.MatchSet(controller.Selected, Matches.ExistingMatch, false);
                        Control.Imports.UnmatchedNext();
                    }
                }
            }
        }

        private void Paste_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // The whole pasted text goes to Matches in one call, then the grid moves to the first
            // unmatched row.
            String data = PasteHelper.GetText();
            Matches.Paste(data);
            Control.Imports.UnmatchedFirst();
            e.Handled = true;
        }

        private void Paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is enabled only when PasteHelper returns text that is not empty or whitespace.
            e.CanExecute = !String.IsNullOrWhiteSpace(PasteHelper.GetText());
        }

        private void Copy_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // Copy and Cut both put only the unmatched rows on the clipboard, one per line as
            // name, tab, IOC and CRLF; Cut removes nothing.
            IEnumerable<ImportedMatch<Participant>> unmatched = Matches.UnmatchedSkaters(false);
            String text = "";
            foreach (ImportedMatch<Participant> match in unmatched)
            {
                text = text + match.Name + '\t' + match.IOC + "\r\n";
            }
            Infragistics.Windows.Helpers.ClipboardHelper.SetText(text);
        }

        private void FormatEdit_Execute(object p)
        {
            ImportFormatsEditor editor = new ImportFormatsEditor();
            // The editor opens on the current races format; a non-null ImportFormat chosen in it
            // goes through the ImportFormat setter, which updates the shared format, Matches and
            // the grid column.
            ImportFormatsEditorController controller =
                new ImportFormatsEditorController(editor, ImportFormats.GetInstance().RacesFormat);
            editor.Owner = Control;
            editor.ShowDialog();
            ImportFormat format = editor.SelectedFormat as ImportFormat;
            if (format != null)
                ImportFormat = format;
        }

        private void FileImport_Execute(object p)
        {
            try
            {
                String file_line;
                TextFile f = new TextFile();
                var stream = f.ReaderOpen(Control);
                // A null stream skips reading and leaves the current rows as they are.
                if (stream != null)
                {
                    // Unlike a paste, the file is given to Matches.Paste one line at a time.
                    while ((file_line = stream.ReadLine()) != null)
                        Matches.Paste(file_line);
                    f.ReaderClose();

                    Control.Imports.UnmatchedFirst();
                }
            }
            catch (Exception e)
            {
                // On any exception the message is shown and every row is cleared, including rows
                // read before the failure.
                InfoBox msg = new InfoBox("Import Failed", "Unable to import from file", e.Message, false);
                msg.Owner = Control;
                msg.ShowDialog();
                Matches.Clear();
            }
        }

        #endregion Commands
    }
}
