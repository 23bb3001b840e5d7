/*
 * Drives an Infragistics XamDataGrid that lists either the competition's men or its ladies. The
 * grid has a fixed block of skater columns, followed by one editable column per race, and the race
 * columns are kept in date, distance and id order. The constructor makes a ParticipantsGridView
 * the data source and listens to it and to each shown race, so adding, removing or changing a race
 * adds, removes, moves or relabels its column. Deleting, renumbering and changing the start number
 * update the Participants model first, then tell CompServer which race numbers changed and which
 * races to refresh. Keyboard, double-click and RelayCommand handlers open modal editor, import,
 * duplicate and club windows owned by the grid's window.
 */
using Infragistics.Windows.DataPresenter;
using System;
using System.Collections.Generic;
using System.Linq;
using Vitesse.Competition;
using Vitesse.Competition.Races;
using Vitesse.Competition.Skaters;
using Vitesse.Data;
using Vitesse.Data.Skaters;
using Vitesse.Lib;
using Vitesse.Server;
using Vitesse.UI.Controllers.BackingData;
using System.Windows;
using System.Windows.Input;

namespace Vitesse.UI.Controllers
{
    class ParticipantsGridController : UIController<ParticipantsGrid>
    {
        /// <summary>
        /// Chooses which half of the field is shown and renumbered: true selects Participants.Men
        /// and the men's numbering, false selects Participants.Ladies.
        /// </summary>
        private bool male;
        public bool Male
        {
            get { return male; }
            set { SetField(ref male, value); }
        }


        private Participants Participants { get; set; }
        private ParticipantsGridView GridView { get; set; }
        /// <summary>
        /// The Org. column, kept so its visibility can be refreshed after dialogs that may change
        /// whether any clubs exist.
        /// </summary>
        private Field ClubField { get; set; }
        private Competition.Competition Competition { get; set; }

        private XamDataGridSearch search;
        /// <summary>
        /// Stays false until the constructor finishes, so ServerRaceNumbersUpdate sends nothing for
        /// the initial RaceNumberStart assignment.
        /// </summary>
        private bool initComplete;


        /// <summary>
        /// Pairs each participant's current race number with the participant. The uint is copied
        /// into the tuple, so after renumbering Item1 still holds the old number while
        /// Item2.RaceNumber reads the current one.
        /// </summary>
        private List<Tuple<uint, Participant>> RenumberListBuild(IEnumerable<Participant> skaters)
        {
            List<Tuple<uint, Participant>> list = new List<Tuple<uint, Participant>>();
            foreach (Participant p in skaters)
                list.Add(new Tuple<uint, Participant>(p.RaceNumber, p));
            return list;
        }


        private uint raceNumberStart;
        public uint RaceNumberStart
        {
            get
            {
                return raceNumberStart;
            }
            set
            {
                // Only a reported change renumbers. The old numbers are captured before the new
                // start is stored on RaceNumbers, so the later comparison can find which numbers
                // moved.
                if (SetField(ref raceNumberStart, value)) {
                    List<Tuple<uint, Participant>> list;
                    if (Male)
                    {
                        list = RenumberListBuild(Participants.Men);
                        Participants.RaceNumbers.StartMen = value;
                    }
                    else
                    {
                        list = RenumberListBuild(Participants.Ladies);
                        Participants.RaceNumbers.StartLadies = value;
                    }
                    ServerRaceNumbersUpdate(Male, list);
                }
            }
        }


        /// <summary>
        /// Sends renumbering to the server as (old, new) pairs and skips participants whose number
        /// is unchanged. For example, tuples (5, p now 12) and (6, q now 6) send only (5, 12). It
        /// then refreshes the races this gender can be in: for men every race not typed Ladies, for
        /// ladies every race not typed Men, so mixed races are refreshed either way.
        /// </summary>
        private void ServerRaceNumbersUpdate(bool male, IEnumerable<Tuple<uint, Participant>> changes)
        {
            if (initComplete)
            {
                CompServer server = CompServer.GetInstance();
                server.SkaterRenumber(from change in changes
                                      where change.Item1 != change.Item2.RaceNumber
                                      select new Tuple<uint, uint>(change.Item1, change.Item2.RaceNumber));
                if (male)
                {
                    IEnumerable<Race> races = Competition.Races.Where(r => r.Type != Race.RaceType.Ladies);
                    server.RaceUpdated(races);
                    return;
                }
                IEnumerable<Race> ladiesRaces = Competition.Races.Where(r => r.Type != Race.RaceType.Men);
                server.RaceUpdated(ladiesRaces);
            }
        }

        /// <summary>
        /// True when the Participants model reports any race number used more than once. Change
        /// notification is raised after deletions and confirmed imports.
        /// </summary>
        public bool HaveDuplicateNumbers { get { return !Participants.DuplicateNumbers.IsEmpty; } }


        /// <summary>
        /// Race columns in display order. skaterFields holds the fixed leading columns, and its
        /// count is the offset at which race columns begin.
        /// </summary>
        private RaceFieldsCollection raceFields = new RaceFieldsCollection();
        private List<Field> skaterFields = new List<Field>();

        /// <summary>
        /// Order matters here. Competition, Male and Participants must be set before
        /// RaceNumberStart, whose setter reads them. GridView must exist before GridInit builds
        /// columns from its race list. initComplete is set last so the start-number assignment
        /// stays local.
        /// </summary>
        public ParticipantsGridController(ParticipantsGrid control, Competition.Competition competition, bool male) : base(control)
        {
            Competition = competition;
            Male = male;
            Participants = competition.Participants;

            RaceNumberStart = male ? Participants.RaceNumbers.StartMen : Participants.RaceNumbers.StartLadies;

            GridView = new ParticipantsGridView(male ? competition.Participants.Men : competition.Participants.Ladies, competition.Races);
            GridView.RaceAdded += GridView_RaceAdded;
            GridView.RaceRemoved += GridView_RaceRemoved;
            GridView.PropertyChanged += GridView_PropertyChanged;

            GridInit();

            CommandsBind();
            // Notifies the count label, which returned an empty string while GridView was still
            // null.
            OnPropertyChanged("ParticipantsCount");
            initComplete = true;
        }

        /// <summary>
        /// Finds the grid record whose Skater cell is this participant, compared by reference. The
        /// last record is tried first and kept if it matches; otherwise every record is scanned in
        /// order. If none matches, the selection is left untouched.
        /// </summary>
        public void SelectSkater(Participant participant)
        {
            RecordCollectionBase records = Control.Grid.Records;
            Record record = records.LastOrDefault();
            if (record != null && record.IsDataRecord && ((System.Data.DataRowView)((DataRecord)record).DataItem)["Skater"] != (object)participant)
                record = null;

            if (record == null)
            {
                foreach (Record r in records)
                {
                    if (r.IsDataRecord && ((System.Data.DataRowView)((DataRecord)r).DataItem)["Skater"] == (object)participant)
                    {
                        record = r;
                        break;
                    }
                }
            }

            if (record != null)
            {
                // Clears any other selection so the found record alone ends up active, selected
                // and scrolled into view.
                Control.Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                Control.Grid.ActiveRecord = record;
                Control.Grid.ActiveRecord.IsSelected = true;
                Control.Grid.BringRecordIntoView(Control.Grid.ActiveRecord);
            }
        }

        /// <summary>
        /// Rebuilds all columns, skater columns first and then one per race from GridRacesList,
        /// which fixes the offset GridFieldsIndex relies on. The data source is assigned only after
        /// the columns exist.
        /// </summary>
        private void GridInit()
        {
            FieldCollection fields = Control.Grid.DefaultFieldLayout.Fields;
            fields.Clear();

            SkaterFieldsAdd();

            foreach (Tuple<Race, string> entry in GridView.GridRacesList)
                RaceFieldAdd(entry.Item1, entry.Item2);

            Control.Grid.DataSource = GridView.View;

            search = new XamDataGridSearch(Control.Grid, Control.SkatersSearch);
            // Arrow and page keys typed in the search box are forwarded here to move the grid's
            // record selection.
            Control.SkatersSearch.NavKeypress += SkatersSearch_NavKeypress;

            Control.Grid.KeyDown += Grid_KeyDown;
            Control.Grid.MouseDoubleClick += Grid_MouseDoubleClick;
        }

        /// <summary>
        /// Detaches the search helper and the grid's key and double-click handlers that GridInit
        /// attached.
        /// </summary>
        public void GridCleanup()
        {
            search.Detach();
            Control.Grid.KeyDown -= Grid_KeyDown;
            Control.Grid.MouseDoubleClick -= Grid_MouseDoubleClick;
        }

        /// <summary>
        /// Adds the five fixed skater columns, all read-only, each bound through AlternateBinding
        /// to a path under the row's Skater item. Every one is also recorded in skaterFields, so
        /// adding or removing one here shifts where race columns are inserted.
        /// </summary>
        private void SkaterFieldsAdd()
        {
            FieldCollection fields = Control.Grid.DefaultFieldLayout.Fields;

            Field field = new Field();
            field.Label = "#";
            field.Name = "RaceNumber";
            field.BindingType = BindingType.Text;
            field.AlternateBinding = new System.Windows.Data.Binding("Skater.RaceNumber");
            // Width 50 with min and max 0 makes FieldSettingsInit fix the column at exactly 50.
            field.Settings = FieldSettingsInit(50, 0, 0, false, CellClickAction.SelectCell, LabelClickAction.SelectField);
            fields.Add(field);
            skaterFields.Add(field);
            

            field = new Field();
            field.Label = "Name";
            field.Name = "Name";
            field.BindingType = BindingType.Text;
            field.AlternateBinding = new System.Windows.Data.Binding("Skater.Info.Name");
            field.Settings = FieldSettingsInit(250, 100, 400, false, CellClickAction.SelectCell, LabelClickAction.SelectField);
            fields.Add(field);
            skaterFields.Add(field);

            field = new Field();
            field.Label = "Country";
            field.BindingType = BindingType.Text;
            field.AlternateBinding = new System.Windows.Data.Binding("Skater.Info.Country");
            field.Settings = FieldSettingsInit(60, 0, 0, false, CellClickAction.SelectCell);
            fields.Add(field);
            skaterFields.Add(field);

            field = new Field();
            field.Label = "Org.";
            field.BindingType = BindingType.Text;
            field.AlternateBinding = new System.Windows.Data.Binding("Skater.Info.Club");
            field.Settings = FieldSettingsInit(80, 0, 0, false, CellClickAction.SelectCell);
            // Hidden unless the competition has clubs; re-evaluated after the edit, new-skater and
            // import dialogs.
            field.Visibility = ClubFieldVisibility();
            fields.Add(field);
            skaterFields.Add(field);
            ClubField = field;

            field = new Field();
            field.Label = "M/F";
            field.BindingType = BindingType.Text;
            field.AlternateBinding = new System.Windows.Data.Binding("Skater.AgeClass");
            field.Settings = FieldSettingsInit(40, 0, 0, false, CellClickAction.SelectCell);
            fields.Add(field);
            skaterFields.Add(field);
        }

        private Visibility ClubFieldVisibility()
        {
            // Collapsed rather than Hidden, so the column takes no space when there are no clubs
            // or no competition yet.
            if (Competition == null || !Competition.Participants.HaveClubs)
                return Visibility.Collapsed;
            return Visibility.Visible;
        }


        /// <summary>
        /// Creates an editable column, 60 to 100 wide, named by the view's column key. It registers
        /// the column in raceFields before inserting it, so GridFieldsIndex can find its sorted
        /// position, and then subscribes to the race's changes. RaceFieldRemove undoes each of
        /// these steps.
        /// </summary>
        private void RaceFieldAdd(Race race, string columnName)
        {
            FieldCollection fields = Control.Grid.DefaultFieldLayout.Fields;
            Field field = new Field();
            field.Name = columnName;
            field.Label = RaceFieldHeaderText(race);
            field.Settings = FieldSettingsInit(60, 60, 100, true, CellClickAction.Default, LabelClickAction.Nothing, null, RaceFieldHeaderStyle(race));
            field.Width = new FieldLength(60);
            // Pushes edits to the data row on every cell value change rather than when the cell
            // loses focus.
            field.Settings.DataItemUpdateTrigger = DataItemUpdateTrigger.OnCellValueChange;

            raceFields.Add(race, field);
            fields.Insert(GridFieldsIndex(race), field);

            race.DistanceChanged += Race_DistanceChanged;
            race.DateChanged += Race_DateChanged;
            race.PropertyChanged += Race_PropertyChanged;
        }
        private void RaceFieldRemove(Race race)
        {
            if (raceFields.Contains(race))
            {
                Control.Grid.DefaultFieldLayout.Fields.Remove(raceFields[race]);
                raceFields.Remove(race);
                race.DistanceChanged -= Race_DistanceChanged;
                race.DateChanged -= Race_DateChanged;
                race.PropertyChanged -= Race_PropertyChanged;
            }
        }


        /// <summary>
        /// A minWidth or maxWidth of 0 falls back to width. For example, (60, 60, 100) gives a
        /// column resizable from 60 to 100, while (80) alone gives min = max = 80, a fixed column.
        /// Styles are assigned only when supplied, leaving the grid's defaults otherwise.
        /// </summary>
        private FieldSettings FieldSettingsInit(double width, double minWidth = 0, double maxWidth = 0, bool allowEdit = true,
            CellClickAction cellClickAction = CellClickAction.Default, LabelClickAction labelClickAction = LabelClickAction.Nothing,
            Style cellValuePresenterStyle = null, Style labelPresenterStyle = null)
        {
            FieldSettings settings = new FieldSettings();
            settings.CellWidth = width;
            settings.CellMaxWidth = maxWidth == 0 ? width : maxWidth;
            settings.CellMinWidth = minWidth == 0 ? width : minWidth;
            settings.AllowEdit = allowEdit;
            settings.CellClickAction = cellClickAction;
            settings.LabelClickAction = labelClickAction;
            if (cellValuePresenterStyle != null) settings.CellValuePresenterStyle = cellValuePresenterStyle;
            if (labelPresenterStyle != null) settings.LabelPresenterStyle = labelPresenterStyle;
            return settings;
        }

        /// <summary>
        /// Builds a multi-line header: the date as day and month, then the short distance. The Info
        /// text and the group name follow, each on its own line and only when present.
        /// </summary>
        private string RaceFieldHeaderText(Race race)
        {
            return DateFormatter.DayAndMonth(race.Date, true) + "\n" + race.Distance.ToShortString() + (!string.IsNullOrWhiteSpace(race.Info) ? "\n" + race.Info : "") + (race.Group != null ? "\n" + race.Group.Name : "");
        }
        /// <summary>
        /// Picks the header style by race type; any type other than Ladies or Men uses the mixed
        /// style.
        /// </summary>
        private Style RaceFieldHeaderStyle(Race race)
        {
            switch (race.Type)
            {
                case Race.RaceType.Ladies: return Control.Resources["HeaderLadies"] as Style;
                case Race.RaceType.Men: return Control.Resources["HeaderMen"] as Style;
                default: return Control.Resources["HeaderMixed"] as Style;
            }
        }
        private void RaceFieldHeaderUpdate(Race race)
        {
            if (raceFields.Contains(race))
            {
                Field field = raceFields[race];
                field.Label = RaceFieldHeaderText(race);
                field.Settings.LabelPresenterStyle = RaceFieldHeaderStyle(race);
            }
        }

        /// <summary>
        /// The sort key is captured when a race is added. After its date or distance changes, the
        /// entry is removed and re-added to build a fresh key, and the column is reinserted at the
        /// recomputed position. Races without a column are ignored.
        /// </summary>
        private void RaceFieldMove(Race race)
        {
            if (raceFields.Contains(race))
            {
                FieldCollection fields = Control.Grid.DefaultFieldLayout.Fields;
                Field field = raceFields[race];
                fields.Remove(field);
                raceFields.Remove(race);
                raceFields.Add(race, field);
                fields.Insert(GridFieldsIndex(race), field);
            }
        }

        /// <summary>
        /// Maps a race's position among the race columns to a grid field index. For example, with
        /// five skater columns, the race sorted third (index 2) goes at field 7. Returns -1 when
        /// the race has no column.
        /// </summary>
        private int GridFieldsIndex(Race race)
        {
            int index = raceFields.IndexOf(race);
            return index >= 0 ? index + skaterFields.Count : -1;
        }


        /// <summary>
        /// Collects the Skater objects of the selected data records; other record kinds, such as
        /// group rows, are skipped.
        /// </summary>
        private List<Participant> ParticipantsSelected()
        {
            List<Participant> participants = new List<Participant>();
            foreach (Record r in Control.Grid.SelectedItems.Records)
            {
                if (r is DataRecord drec)
                {
                    System.Data.DataRowView drview = (System.Data.DataRowView)drec.DataItem;
                    participants.Add((Participant)drview["Skater"]);
                }
            }
            return participants;
        }

        /// <summary>
        /// Asks for confirmation with No as the default. A single selection is named by number,
        /// name and country abbreviation; several are given as a count.
        /// </summary>
        private void ParticipantsDelete()
        {
            List<Participant> participants = ParticipantsSelected();
            if (participants.Count > 0)
            {
                string message;
                if (participants.Count == 1)
                {
                    Participant p = participants[0];
                    message = p.RaceNumber.ToString() + " - " + p.Info.Name + " (" + p.Country.Abbrev + ")";
                }
                else
                    message = participants.Count + " participants";

                if (MessageBox.Show("Remove " + message + "?", "Remove Participants", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    // Race numbers are collected before removal so the server can be told which
                    // numbers were deleted.
                    List<uint> removeIds = new List<uint>(from p in participants select p.RaceNumber);
                    foreach (Participant p in participants)
                    {
                        Participants.Remove(p);
                    }
                    CompServer.GetInstance().SkaterDeleted(removeIds);
                    OnPropertyChanged("HaveDuplicateNumbers");
                }
                // Runs whenever something was selected, whether or not the removal was confirmed.
                search.ClearTarget();
            }
        }

        /// <summary>
        /// Opens a modal editor for each selected participant in turn, so the next opens only after
        /// the previous closes. The club column's visibility is refreshed after each one.
        /// </summary>
        private void ParticipantsEdit()
        {
            List<Participant> participants = ParticipantsSelected();
            foreach (Participant participant in participants)
            {
                SkaterEditor editor = new SkaterEditor();
                EditSkaterController controller = new EditSkaterController(editor, participant, Participants.Competition);
                editor.Owner = Window.GetWindow(Control);
                editor.ShowDialog();
                ClubField.Visibility = ClubFieldVisibility();
            }
        }

        /// <summary>
        /// Does nothing on an empty grid. On confirmation it snapshots the current numbers, resets
        /// numbering for the shown gender, and reports the differences to the server, the same way
        /// the RaceNumberStart setter does.
        /// </summary>
        private void ParticipantsRenumber()
        {
            if (GridView.Count > 0)
            {
                if (MessageBox.Show("Renumber " + (Male ? "Men" : "Women" ) + "?", "Renumber Participants", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    List<Tuple<uint, Participant>> list;
                    if (Male)
                    {
                        list = RenumberListBuild(Participants.Men);
                        Participants.RaceNumbers.ResetMen();
                    }
                    else
                    {
                        list = RenumberListBuild(Participants.Ladies);
                        Participants.RaceNumbers.ResetLadies();
                    }
                    ServerRaceNumbersUpdate(Male, list);
                }
            }
        }

        /// <summary>
        /// Text for the count label: empty for no skaters or before GridView exists, "1 skater" for
        /// one, and "n skaters" for more.
        /// </summary>
        public string ParticipantsCount
        {
            get
            {
                if (GridView == null) return "";
                int count = GridView.Count;
                string label = "";
                if (count == 1)
                    label = "1 skater";
                else if (count > 1)
                    label = count.ToString() + " skaters";
                return label;
            }
        }

        public void DuplicatesShow()
        {
            DuplicateNumbersWindow window = new DuplicateNumbersWindow();
            DuplicateNumbersWindowController controller = new DuplicateNumbersWindowController(window, Participants);
            window.Owner = Window.GetWindow(Control);
            window.ShowDialog();
        }



        // event handlers

        private void GridView_RaceRemoved(ParticipantsGridView.RaceEventArgs args)
        {
            RaceFieldRemove(args.Race);
        }
        private void GridView_RaceAdded(ParticipantsGridView.RaceEventArgs args)
        {
            RaceFieldAdd(args.Race, args.ColumnKey);
        }

        /// <summary>
        /// Only the view's Count changes are forwarded, as ParticipantsCount changes.
        /// </summary>
        private void GridView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Count": OnPropertyChanged("ParticipantsCount"); break;
            }
        }

        /// <summary>
        /// A distance change alters both the column's sort position and its header text.
        /// </summary>
        private void Race_DistanceChanged(Race race, Race.DistanceChangedEventArgs args)
        {
            RaceFieldMove(race);
            RaceFieldHeaderUpdate(race);
        }
        /// <summary>
        /// Only moves the column; the header is refreshed by Race_PropertyChanged when the race
        /// reports Date.
        /// </summary>
        private void Race_DateChanged(Race race, Race.DateChangedEventArgs args)
        {
            RaceFieldMove(race);
        }
        /// <summary>
        /// Info, Type and Date changes alter the header text or its style; other properties are
        /// ignored.
        /// </summary>
        private void Race_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Info":
                case "Type":
                case "Date": RaceFieldHeaderUpdate((Race)sender); break;
            }
        }

        /// <summary>
        /// Delete and Backspace remove the selected skaters, and Return edits them. Marking the
        /// event handled keeps the grid from also acting on these keys.
        /// </summary>
        private void Grid_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Delete:
                case Key.Back:
                    e.Handled = true;
                    ParticipantsDelete();
                    break;
                case Key.Return:
                    e.Handled = true;
                    ParticipantsEdit();
                    break;
            }
        }

        private void Grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ParticipantsEdit();
        }

        /// <summary>
        /// Only the four navigation keys move the grid; any other key is ignored.
        /// </summary>
        private void SkatersSearch_NavKeypress(Key navKey)
        {
            switch(navKey)
                {
                case Key.Up: Control.Grid.ExecuteCommand(DataPresenterCommands.RecordAbove); break;
                case Key.Down: Control.Grid.ExecuteCommand(DataPresenterCommands.RecordBelow); break;
                case Key.PageUp: Control.Grid.ExecuteCommand(DataPresenterCommands.RecordPageAbove); break;
                case Key.PageDown: Control.Grid.ExecuteCommand(DataPresenterCommands.RecordPageBelow); break;
            }
        }

        private RelayCommand renumberCommand;
        private RelayCommand newSkaterCommand;
        private RelayCommand importCommand;

        public RelayCommand RenumberCommand
        {
            get { return renumberCommand; }
            private set { SetField(ref renumberCommand, value); }
        }
        public RelayCommand NewSkaterCommand
        {
            get { return newSkaterCommand; }
            private set { SetField(ref newSkaterCommand, value); }
        }
        public RelayCommand ImportCommand
        {
            get { return importCommand;}
            private set { SetField(ref importCommand, value);}
        }
        public RelayCommand DuplicateNumbersCommand { get; private set; }
        public RelayCommand ClubsCommand { get; private set; }

        /// <summary>
        /// ClubsCommand is enabled only while the competition has clubs, as Clubs_CanExecute
        /// reports.
        /// </summary>
        private void CommandsBind()
        {
            RenumberCommand = new RelayCommand(Renumber_Execute);
            NewSkaterCommand = new RelayCommand(NewSkater_Execute);
            ImportCommand = new RelayCommand(Import_Execute);
            DuplicateNumbersCommand = new RelayCommand(DuplicateNumbers_Execute);
            ClubsCommand = new RelayCommand(Clubs_Execute, Clubs_CanExecute);
        }

        private void Renumber_Execute(object p)
        {
            ParticipantsRenumber();
        }

        private void DuplicateNumbers_Execute(object p)
        {
            DuplicatesShow();
        }
        
        /// <summary>
        /// After the modal editor closes, the club column's visibility is re-evaluated.
        /// </summary>
        private void NewSkater_Execute(object p)
        {
            SkaterEditor editor = new SkaterEditor();
            NewSkaterController controller = new NewSkaterController(editor, Male, Participants);
            editor.Owner = Window.GetWindow(Control);
            editor.ShowDialog();
            ClubField.Visibility = ClubFieldVisibility();
        }
        /// <summary>
        /// Opens the import window filtered to the shown gender. Only a confirmed import
        /// (ShowDialog returning true) checks for duplicate numbers, showing them and notifying
        /// HaveDuplicateNumbers. The club column is refreshed whatever the outcome.
        /// </summary>
        private void Import_Execute(object p)
        {
            ParticipantImport window = new ParticipantImport();
            ParticipantImportController controller = new ParticipantImportController(window, Competition);
            controller.SourceFilter = (Male ? ImportedMatches<SkaterListEntry>.SourceFilterType.Men : ImportedMatches<SkaterListEntry>.SourceFilterType.Ladies);
            window.Owner = Window.GetWindow(Control);
            bool? outcome = window.ShowDialog();
            if (outcome == true)
            {
                if (!Participants.DuplicateNumbers.IsEmpty)
                {
                    DuplicatesShow();
                    OnPropertyChanged("HaveDuplicateNumbers");
                }
            }
            ClubField.Visibility = ClubFieldVisibility();
        }

        private bool Clubs_CanExecute(object p)
        {
            return Participants.HaveClubs;
        }
        private void Clubs_Execute(object p)
        {
            ClubsWindow window = new ClubsWindow();
            ClubsWindowController controller = new ClubsWindowController(window, Competition);
            window.Owner = Window.GetWindow(Control);
            window.ShowDialog();
        }


        /// <summary>
        /// Keeps race columns in sort order. keyMap remembers the key each race was added under, so
        /// a race can still be found and removed after its date or distance changes. sortedFields
        /// gives each column's position via IndexOfKey. Adding a race that is already present does
        /// nothing.
        /// </summary>
        private class RaceFieldsCollection
        {
            private SortedList<Key, Field> sortedFields = new SortedList<Key, Field>();
            private Dictionary<Race, Key> keyMap = new Dictionary<Race, Key>();

            public void Add(Race race, Field field)
            {
                if (!keyMap.ContainsKey(race))
                {
                    Key key = new Key(race.Id, race.Date, race.Distance);
                    keyMap.Add(race, key);
                    sortedFields.Add(key, field);
                }
            }

            public void Remove(Race race)
            {
                if (keyMap.ContainsKey(race))
                {
                    Key key = keyMap[race];
                    sortedFields.Remove(key);
                    keyMap.Remove(race);
                }
            }

            public bool Contains(Race race)
            {
                return keyMap.ContainsKey(race);
            }

            public Field this[Race race]
            {
                get { return sortedFields[keyMap[race]]; }
            }

            public int IndexOf(Race race)
            {
                if (keyMap.ContainsKey(race))
                {
                    Key key = keyMap[race];
                    return sortedFields.IndexOfKey(key);
                }
                return -1;
            }

            public int Count { get { return keyMap.Count; } }


            /// <summary>
            /// Fixed snapshot of a race's sort values. Date keeps only the calendar day, so races
            /// at different times on the same day compare by distance.
            /// </summary>
            private class Key : IComparable<Key>
            {
                public uint Id { get; private set; }
                public DateTime Date { get; private set; }
                public RaceDistance Distance { get; private set; }

                public Key(uint id, DateTime date, RaceDistance distance)
                {
                    Id = id;
                    Date = date.Date;
                    Distance = distance;
                }

                /// <summary>
                /// Orders by day, then distance, then Id. The Id tie-break keeps two races on the
                /// same day with equal distances distinct, because SortedList.Add throws on an
                /// equal key. For example, such races with ids 3 and 7 sort 3 before 7. A null
                /// other sorts first.
                /// </summary>
                public int CompareTo(Key other)
                {
                    if (other == null) return 1;
                    int result = Date.CompareTo(other.Date);
                    if (result != 0) return result;
                    result = Distance.CompareTo(other.Distance);
                    if (result != 0) return result;
                    return Id.CompareTo(other.Id);
                }
            }
        }
    }
}
