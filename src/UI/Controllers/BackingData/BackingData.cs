namespace Vitesse.UI.Controllers.BackingData
{
	using Competition.Skaters;
	using Competition.Races;

	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Data;
	using System.Linq;
	using System.Runtime.CompilerServices;

    /// <summary>
    /// DataView that backs the "races by participant" view.
    /// The end result was going to be too messy to build from XAML alone,
    /// so we're going to let the MVVM system do all the heavy lifting for us
    /// This one is very tricky to handle, hopefully I've covered all the edge cases!
    /// </summary>
    /// dataview -> datatable -> datacolumns / datarows
    /// table has the actual data
    /// view is used by xaml
    internal class ParticipantsGridView : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets fires when a new race column is added
        /// </summary>
        public event RaceAddedHandler RaceAdded;
        /// <summary>
        /// Gets fires when a new race column is removed
        /// </summary>
        public event RaceRemovedHandler RaceRemoved;

        /// <summary>
        /// Event args fired for <see cref="RaceAdded"/> and <see cref="RaceRemoved"/> event handlers
        /// </summary>
        /// <param name="race">Race instance</param>
        /// <param name="columnKey">Column name as stored in <see cref="ParticipantsGridView"/></param>
        public class RaceEventArgs
        {
            /// <summary>
            /// Gets race instance
            /// </summary>
            public Race Race { get; private set; }
            /// <summary>
            /// Gets column name as stored in <see cref="ParticipantsGridView"/>
            /// </summary>
            public string ColumnKey { get; private set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="RaceEventArgs"/> class.
            /// </summary>
            /// <param name="race">Race instance participant was/wasn't added in</param>
            /// <param name="columnKey">Gets the name of the key used internally by the class, useful for easy lookup</param>
            public RaceEventArgs(Race race, string columnKey = null)
            {
                Race = race;
                if (columnKey == null)
                    ColumnKey = RaceKey(race);
                else
                    ColumnKey = columnKey;
            }
        }

        /// <summary>
        /// Event handler for <see cref="RaceAdded"/>
        /// </summary>
        /// <param name="args"><see cref="RaceEventArgs"/></param>
        public delegate void RaceAddedHandler(ParticipantsGridView.RaceEventArgs args);
        /// <summary>
        /// Event handler for <see cref="RaceRemoved"/>
        /// </summary>
        /// <param name="args"><see cref="RaceEventArgs"/></param>
        public delegate void RaceRemovedHandler(ParticipantsGridView.RaceEventArgs args);

        // The skaters list and participants list being viewed
        private ParticipantsView Skaters { get; set; }
        private Races Races { get; set; }

        private DataTable gridTable;
        private Dictionary<Participant, DataRow> GridSkaters { get; set; }
        private Dictionary<Race, DataColumn> GridRaces { get; set; }
        private Dictionary<DataColumn, Race> GridColumns { get; set; }

        // Messy :(
        private bool Male { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParticipantsGridView"/> class.
        /// </summary>
        /// <param name="skaters">The participants list</param>
        /// <param name="races">The races list</param>
        public ParticipantsGridView(ParticipantsView skaters, Races races)
        {
            Skaters = skaters;
            Races = races;

            GridSkaters = new Dictionary<Participant, DataRow>();
            GridRaces = new Dictionary<Race, DataColumn>();
            GridColumns = new Dictionary<DataColumn, Race>();

            // Male is read once. If the sex of the view changes later, the race set is not
            // reapplied.
            Male = skaters.Male;

            // Register event handlers
            // To avoid the possibility of event handlers trying to query empty lists
            // we register these first
            skaters.CollectionChanged += Participants_CollectionChanged;
            races.CollectionChanged += Races_CollectionChanged;

            // Initial setup of everything
            TableBuild();
            TableFill();

            // Event handlers are registered as appropriate by the various Build/Fill methods
        }

        /// <summary>
        /// Gets an iterable is pairs of a race and its corresponding <see cref="Race.DisplayName"/>
        /// </summary>
        public IEnumerable<Tuple<Race, string>> GridRacesList
        {
            get
            {
                // This yields the races in dictionary order, each with its column name, for
                // example "R_12" for race Id 12. It is not the display name.
                foreach (KeyValuePair<Race, DataColumn> race in GridRaces)
                    yield return new Tuple<Race, string>(race.Key, race.Value.ColumnName);
            }
        }

        /// <summary>
        /// Gets a <see cref="DataView"/> representation of the backing table
        /// </summary>
        public DataView View
        {
            get
            {
                // Each read wraps the same table in a new DataView. Bindings taken at different
                // times share the data but not the sort or filter.
                return new DataView(gridTable);
            }
        }

        #region Construction

        /// <summary>
        /// Column that actually stores the <see cref="Participant"/> of every row in the table
        /// </summary>
        public const string keySkater = "Skater";
        // R_ RaceKey(Race race) => keyRace + race.Id
        private const string keyRace = "R_";

        /// <summary>
        /// Build the internal table which will be the source of <see cref="View"/>
        /// </summary>
        private void TableBuild()
        {
            gridTable = new DataTable();
            gridTable.ColumnChanged += GridTable_ColumnChanged;

            gridTable.Columns.Add(keySkater, typeof(Participant));

            foreach (Race race in Races)
            {
                // RaceAdd unhooks and then hooks this handler again, so this line leaves exactly
                // one subscription.
                race.TypeChanged += Race_TypeChanged;
                RaceAdd(race);
            }
        }

        /// <summary>
        /// Fill in all the skaters in <see cref="Skaters"/>.
        /// <see cref="Skaters"/> should be filled BEFORE the race list is filled,
        /// or <see cref="SetSkaterForRace(Participant, Race, DataRow)"/> will fail to handle skater-race relation,
        /// and <see cref="RaceParticipants_CollectionChanged(object, NotifyCollectionChangedEventArgs)"/> will fail
        /// if <see cref="Races.CollectionChanged"/> event handler is not registered yet.
        /// </summary>
        private void TableFill()
        {
            // Clear removes the rows but keeps the race columns, so a reset of the skater list
            // rebuilds only the rows.
            gridTable.Clear();
            GridSkaters.Clear();

            foreach (Participant skater in Skaters)
                SkaterAdd(skater);

            // SkaterAdd already raises Count for each skater. This extra raise covers a reset to
            // an empty list, where no add runs.
            OnPropertyChanged("Count");
        }

        #endregion

        #region Race add/remove

        /// <summary>
        /// Determines if a race of a certain type should be included in the table
        /// </summary>
        /// <param name="type">Race type</param>
        /// <returns>True if the race should be included</returns>
        public bool IncludeRace(Race.RaceType type)
        {
            // Really wishing for enum flags here...
            switch (type)
            {
                case Race.RaceType.Ladies:
                    return !Male;
                case Race.RaceType.Men:
                    return Male;
                case Race.RaceType.Mixed:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        ///     Adds a race to the table if an only if <see cref="IncludeRace(Race.RaceType)"/> is true.
        ///     Does nothing if <see cref="GridRaces"/> already contains the race.
        /// </summary>
        /// <param name="race">Race to add</param>
        private void RaceAdd(Race race)
        {
            // Just to be safe
            race.TypeChanged -= Race_TypeChanged;
            race.TypeChanged += Race_TypeChanged;

            GridRaceAdd(race);
        }

        /// <summary>
        /// Removes a race to the table.
        /// Does nothing if <see cref="GridRaces"/> doesn't contain the race.
        /// </summary>
        /// <param name="race">Race to remove</param>
        private void RaceRemove(Race race)
        {
            race.TypeChanged -= Race_TypeChanged;

            GridRaceRemove(race);
        }

        /// <summary>
        /// Rebuilds the race columns, dropping races that have been removed
        /// from <see cref="Races"/> and adding races that were added.
        /// Note that this does not loop through and clear the entire table;
        /// it has to traverse the list anyway, so it just adds/removes as necessary
        /// to avoid mass fills of the table.
        /// O(m + n) complexity
        /// </summary>
        private void RacesRebuild()
        {
            List<Race> dropped = new List<Race>();

            // Drop all races from the table with no parent in the races list
            foreach (Race race in GridRaces.Keys)
            {
                // This looks a race up by Id in the current list. A race whose Id is no longer
                // present counts as dropped. A race replaced by another object with the same Id
                // keeps its old column.
                if (Races[race.Id] == null)
                    dropped.Add(race);
            }

            // Removal happens in a second loop because RaceRemove changes GridRaces, and the first
            // loop is still enumerating it.
            foreach (Race race in dropped)
                RaceRemove(race);

            // Add all races not already in the table
            foreach (Race race in Races)
                RaceAdd(race);
        }

        /// <summary>
        /// Actually adds a race to the table (<see cref="IncludeRace(Race.RaceType)"/> and duplicate check by <see cref="GridRaces"/> done by other methods).
        /// Adds all existing skaters to the race.
        /// </summary>
        /// <param name="race">Race to add</param>
        private void GridRaceAdd(Race race)
        {
            // A race whose type is excluded gets no column, but it keeps its TypeChanged handler.
            // If the type later becomes included, Race_TypeChanged adds the column.
            if (IncludeRace(race.Type) && !GridRaces.ContainsKey(race))
            {
                // Create new column
                DataColumn column = new DataColumn(RaceKey(race), typeof(Boolean));
                // Register race in table definition
                gridTable.Columns.Add(column);
                GridRaces.Add(race, column);
                GridColumns.Add(column, race);

                // Emit added event
                OnRaceAdded(race);

                // Add race to all existing skaters
                foreach (var skaterRow in GridSkaters)
                    SetSkaterForRace(skaterRow.Key, race, skaterRow.Value);

                // Register event handler
                race.Participants.CollectionChanged += RaceParticipants_CollectionChanged;
            }
        }

        /// <summary>
        /// Actually removes a race from the table. Does not cause column to safely store empty data,
        /// as the column is removed from the table entirely.
        /// </summary>
        /// <param name="race">Race to remove</param>
        private void GridRaceRemove(Race race)
        {
            if (GridRaces.ContainsKey(race))
            {
                // Remove event handler
                race.Participants.CollectionChanged -= RaceParticipants_CollectionChanged;

                DataColumn column = GridRaces[race];

                // Removing the column also discards its values in every row. Nothing is written
                // back to race.Participants.
                gridTable.Columns.Remove(column);

                GridRaces.Remove(race);
                GridColumns.Remove(column);

                OnRaceRemoved(race);
            }
        }

        #endregion

        #region Skater add/remove

        /// <summary>
        ///     Adds a skater if and only if it doesn't already exist in the table.
        ///     Initializes the skater's values to what they would be if the races
        ///     were defined BEFORE the skater was added, or if the skater was added on
        ///     a <see cref="NotifyCollectionChangedAction.Reset"/> (aka an actual add).
        /// </summary>
        /// <param name="skater">Skater to add to table</param>
        private void SkaterAdd(Participant skater)
        {
            if (!GridSkaters.ContainsKey(skater))
            {
                DataRow row = gridTable.NewRow();
                // The row is filled while it is still detached. ColumnChanged does fire for
                // detached rows, and the handler finds no difference from race.Participants.
                row[keySkater] = skater;

                // Reset values for all races
                foreach (Race race in GridRaces.Keys)
                    SetSkaterForRace(skater, race, row);
                
                // The dictionary entry comes before Rows.Add so that a handler triggered by the
                // add already finds this skater.
                GridSkaters.Add(skater, row);
                gridTable.Rows.Add(row);

                // Update skater count
                OnPropertyChanged("Count");
            }
        }

        /// <summary>
        /// Removes a skater from the table if and only if it exists in it.
        /// </summary>
        /// <param name="skater">Skater to remove</param>
        private void SkaterRemove(Participant skater)
        {
            if (GridSkaters.ContainsKey(skater))
            {
                DataRow row = GridSkaters[skater];

                // Rows.Remove drops the row outright rather than marking it deleted, so no deleted
                // rows remain behind in the table.
                gridTable.Rows.Remove(row);
                GridSkaters.Remove(skater);

                // Update skater count
                OnPropertyChanged("Count");
            }
        }

        #endregion

        #region Set values

        /// <summary>
        /// Sets values for race for a skater, and assumes the race is a valid column in the table
        /// and the participant is a valid row in the table.
        /// </summary>
        /// <param name="skater">Participant to set data value for</param>
        /// <param name="race">Race column that is being updated</param>
        /// <param name="row">Participant's row to set data</param>
        private void SetSkaterForRace(Participant skater, Race race, DataRow row)
        {
            // Membership is matched by skater Id, not by object, so a different Participant
            // instance with the same Id still counts as entered.
            if (race.Participants.Contains(skater.Id))
                row[RaceKey(race)] = true;
            else
                row[RaceKey(race)] = false;
        }

        #endregion

        /// <summary>
        /// Number of participants stored in the table.
        /// </summary>
        public int Count
        {
            get
            {
                return GridSkaters.Count;
            }
        }

        #region Event handlers

        /// <summary>
        /// Handles <see cref="Skaters"/>' <see cref="Participants.CollectionChanged"/>
        /// </summary>
        /// <param name="sender"><see cref="ParticipantsView"/></param>
        /// <param name="e">Action info and changed items</param>
        private void Participants_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Items that are not Participant are skipped without any error.
                    foreach (object newItem in e.NewItems)
                    {
                        Participant participant = newItem as Participant;
                        if (participant != null)
                            SkaterAdd(participant);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (object oldItem in e.OldItems)
                    {
                        Participant participant = oldItem as Participant;
                        if (participant != null)
                            SkaterRemove(participant);
                    }

                    break;
                case NotifyCollectionChangedAction.Reset:
                default:
                    // Reset and every other action rebuild all rows from the skater list.
                    TableFill();
                    break;
            }
        }
        /// <summary>
        /// Handles <see cref="Races"/>' <see cref="Participants.CollectionChanged"/>
        /// </summary>
        /// <param name="sender"><see cref="Participants"/></param>
        /// <param name="e">Action info and changed items</param>
        private void Races_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (object newItem in e.NewItems)
                    {
                        Race race = newItem as Race;
                        if (race != null)
                            RaceAdd(race);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (object oldItem in e.OldItems)
                    {
                        Race race = oldItem as Race;
                        if (race != null)
                            RaceRemove(race);
                    }

                    break;
                case NotifyCollectionChangedAction.Reset:
                default:
                    // A Reset, Replace or Move on the race list is handled by one comparison pass
                    // and not a full reload.
                    RacesRebuild();
                    break;
            }
        }
        private void Race_TypeChanged(Race race, Race.TypeChangedEventArgs args)
        {
            // Only the new type is checked. Changing between two included types, such as Ladies to
            // Mixed on the ladies' grid, leaves the column as it is.
            bool include = IncludeRace(args.NewValue);
            // Only remove a race if the column exists and we're supposed to hide it
            if (GridRaces.ContainsKey(race) && !include)
            {
                GridRaceRemove(race);
            }
            // Only add it back if it was removed
            else if (!GridRaces.ContainsKey(race) & include)
            {
                GridRaceAdd(race);
            }
        }

        /// <summary>
        /// Handles gridTable's <see cref="DataTable.ColumnChanged"/>
        /// </summary>
        /// <remarks>
        /// Not much info on the internet, but selection binds directly to grid table, not binding source.
        /// </remarks>
        /// <param name="sender">Grid table</param>
        /// <param name="e">Column info</param>
        private void GridTable_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            DataColumn column = e.Column;
            // The Skater column is not in GridColumns, so a change to it is ignored. Only race
            // columns carry entry state.
            if (GridColumns.ContainsKey(column))
            {
                Race race = GridColumns[column];

                Participant participant = (Participant)e.Row[keySkater];

                // ProposedValue is the cell value before it is committed, so the race's
                // participant list changes first and the cell follows. If the value is DBNull or
                // anything not a bool, this cast throws.
                bool registered = (bool)e.ProposedValue;

                // The Contains checks stop a loop. Changing race.Participants raises
                // RaceParticipants_CollectionChanged, which writes the same value back into this
                // cell and raises ColumnChanged again. The second pass finds the list already
                // matching and does nothing.
                if (registered && !race.Participants.Contains(participant.Id))
                {
                    race.Participants.Add(participant);
                }
                else if (!registered && race.Participants.Contains(participant.Id))
                {
                    race.Participants.Remove(participant);
                    // Only a withdrawal is reported to the server here. An entry is only added to
                    // race.Participants.
                    Server.CompServer.GetInstance().RaceUpdated(race);
                }

                // No changes needed
            }
        }

        /// <summary>
        /// Handles race's PARTICIPANTS' <see cref="RaceParticipants.CollectionChanged"/>
        /// </summary>
        /// <param name="sender"><see cref="RaceParticipants"/></param>
        /// <param name="e">Action info and changed items</param>
        private void RaceParticipants_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // add tournament/participant match to the list
                    Race raceAdd = (sender as RaceParticipants).Race;
                    foreach (object newItem in e.NewItems)
                    {
                        RaceParticipant participant = newItem as RaceParticipant;
                        // A skater who has no row in this table, for example one of the other sex,
                        // is skipped and no row is created for them.
                        if (participant != null && GridSkaters.ContainsKey(participant.Participant))
                            GridSkaters[participant.Participant][RaceKey(raceAdd)] = true;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // remove tournament/participant match from the list
                    Race raceRemove = (sender as RaceParticipants).Race;
                    foreach (object oldItem in e.OldItems)
                    {
                        RaceParticipant participant = oldItem as RaceParticipant;
                        if (participant != null && GridSkaters.ContainsKey(participant.Participant))
                            GridSkaters[participant.Participant][RaceKey(raceRemove)] = false;
                    }

                    break;
                // Reset and every other action (Replace, Move) rebuild this one race's column from
                // race.Participants, so no new items need to be inspected.
                case NotifyCollectionChangedAction.Reset:
                default:
                    // Rebuild tournament relationass
                    Race raceReset = (sender as RaceParticipants).Race;
                    foreach (var skater in GridSkaters)
                    {
                        SetSkaterForRace(skater.Key, raceReset, skater.Value);
                    }
                    break;
            }
        }

        #endregion

        #region INotify

        /// <summary>
        /// Fires <see cref="RaceAdded"/>
        /// </summary>
        /// <param name="race">Race that was added</param>
        private void OnRaceAdded(Race race)
        {
            if (RaceAdded != null)
                RaceAdded(new ParticipantsGridView.RaceEventArgs(race));
        }

        /// <summary>
        /// Fires <see cref="RaceRemoved"/>
        /// </summary>
        /// <param name="race">Race that was removed</param>
        private void OnRaceRemoved(Race race)
        {
            if (RaceRemoved != null)
                RaceRemoved(new ParticipantsGridView.RaceEventArgs(race));
        }

        /// <summary>
        /// Creates a table key from a race by appending <see cref="Race.Id"/> to <see cref="keyRace"/>
        /// </summary>
        /// <param name="race">Race to create key from</param>
        /// <returns></returns>
        private static string RaceKey(Race race)
        {
            // The key is the prefix plus the decimal Id, so race Id 7 becomes "R_7". Column names,
            // and cell lookups through this key, therefore depend on Ids being unique.
            return keyRace + race.Id.ToString();
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// Handles ObjectViewModel's <see cref="INotifyPropertyChanged.PropertyChanged"/> event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fires <see cref="PropertyChanged"/>
        /// </summary>
        /// <param name="propertyName">Name of the property being changed</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Fires <see cref="PropertyChanged"/>, but doesn't if the property didn't actually change.
        /// </summary>
        /// <typeparam name="T">Type of the property</typeparam>
        /// <param name="field">Property storage field</param>
        /// <param name="value">Value to set property storage field to</param>
        /// <param name="propertyName">Name of the property being changed</param>
        /// <returns></returns>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Returns false and raises nothing when the value is unchanged, so setting a value
            // again does not notify bindings.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Internal object view model, who's sole purpose is to handle selection.
    /// If <see cref="Race"/> didn't need to be observable we could just use a KeyValuePair
    /// and handle selection in the window codebehind.
    /// </summary>
    internal class RacesFilter : IEnumerable<RacesFilter.FilterItem>
    {
        private List<FilterItem> items;
        private List<GroupFilterItem> groups;
        private List<DateFilterItem> dates;

        /// <summary>
        /// Initializes a new instance of the <see cref="RacesFilter"/> class.
        /// </summary>
        /// <param name="races">Races list</param>
        public RacesFilter(IEnumerable<Race> races)
        {
            items = new List<FilterItem>();

            var groupSet = new Dictionary<RaceGroup, GroupFilterItem>();
            var dateSet = new Dictionary<DateTime, DateFilterItem>();
            int nullGroup = 0;

            // Create races
            foreach (Race race in races)
            {
                items.Add(new FilterItem(race));

                // Create groups
                if (race.Group != null)
                {
                    // Groups are made unique by dictionary key equality on RaceGroup. Dates are
                    // made unique by the full DateTime, so two times on the same day give two
                    // entries.
                    if (!groupSet.ContainsKey(race.Group))
                        groupSet.Add(race.Group, new GroupFilterItem(race.Group));
                }
                else
                    nullGroup++;

                // Create dates
                if (!dateSet.ContainsKey(race.Date))
                    dateSet.Add(race.Date, new DateFilterItem(race.Date));
            }
            dates = dateSet.Values.OrderBy(d => d.Value).ToList();
            groups = groupSet.Values.OrderBy(g => g.DisplayName).ToList();

            // Not sure if I should even include option to filter by null group
            // Since we can just select individually
            if (nullGroup > 0)
                groups.Add(new GroupFilterItem(null));
        }

        /// <summary>
        /// Gets a list of <see cref="GroupFilterItem"/>.
        /// </summary>
        public IEnumerable<GroupFilterItem> Groups { get { return groups; } }
        /// <summary>
        /// Gets a list of <see cref="DateFilterItem"/>.
        /// </summary>
        public IEnumerable<DateFilterItem> Dates { get { return dates; } }

        private void SelectItems(Func<FilterItem, bool> select)
        {
            foreach (FilterItem item in items)
            {
                // Every item is written, so a select call replaces the whole selection instead of
                // adding to it.
                if (select(item))
                    item.IsSelected = true;
                else
                    item.IsSelected = false;
            }
        }
        
        /// <summary>
        /// Selects all races
        /// </summary>
        public void SelectAll()
        {
            SelectItems(i => true);
        }
        /// <summary>
        /// Deselects all races
        /// </summary>
        public void SelectNone()
        {
            SelectItems(i => false);
        }
        /// <summary>
        /// Selects all races of a specific type
        /// </summary>
        /// <param name="type">Type of races to select</param>
        public void SelectByRaceType(Race.RaceType type)
        {
            SelectItems(i => i.Type == type);
        }
        /// <summary>
        /// Selects races of a certain group
        /// </summary>
        /// <param name="group">Group of the races</param>
        public void SelectByGroup(RaceGroup group)
        {
            SelectItems(i => i.Race.Group == group);
        }
        /// <summary>
        /// Selects races on a certain day
        /// </summary>
        /// <param name="date">Date of the races</param>
        public void SelectByDate(DateTime date)
        {
            // DateTime.Equals compares ticks exactly, so the date must carry the same time of day
            // as the race. Values taken from Dates do.
            SelectItems(i => i.Race.Date.Equals(date));
        }

        /// <summary>
        /// Gets an iterable of all selected (behind a boolean) races
        /// </summary>
        public IEnumerable<Vitesse.Competition.Races.Race> SelectedRaces
        {
            get
            {
                foreach (FilterItem fi in items)
                    if (fi.IsSelected)
                        yield return fi.Race;
            }
        }

        #region IEnumerable<FilterItem>
        /// <summary>
        /// Creates a new list iterator
        /// </summary>
        /// <returns>New iterator of the wrapped list</returns>
        public IEnumerator<FilterItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        private System.Collections.IEnumerator GetEnumeratorT()
        {
            return GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumeratorT();
        }

        #endregion

        /// <summary>
        /// Creates a new, selection enabled race view model
        /// </summary>
        public class FilterItem : INotifyPropertyChanged
        {
            /// <summary>
            /// True if the race is selected
            /// </summary>
            private bool selected;

            /// <summary>
            /// Gets the backing <see cref="Race"/>
            /// </summary>
            public Race Race { get; private set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="FilterItem"/> class.
            /// </summary>
            /// <param name="race">Race to back this one</param>
            /// <param name="selected">True if the race should be selected by default</param>
            public FilterItem(Race race, bool selected = true)
            {
                Race = race;
                // Items start selected, so SelectedRaces returns every race until something is
                // deselected.
                IsSelected = selected;
            }

            /// <summary>
            /// Gets or sets a value indicating whether or not the race is selected
            /// </summary>
            public bool IsSelected
            {
                get
                {
                    return selected;
                }
                set
                {
                    // Notifies only on a real change, so a SelectAll on items that are already
                    // selected raises no events.
                    SetField(ref selected, value);
                }
            }

            // Some basic properties we want to directly expose

            /// <summary>
            /// Gets the race ID
            /// </summary>
            public ushort Id {
                get
                {
                    return Race.Id;
                }
            }
            /// <summary>
            /// Gets the race display name
            /// </summary>
            public string DisplayName
            {
                get
                {
                    return Race.DisplayName;
                }
            }
            /// <summary>
            /// Gets the race type
            /// </summary>
            public Race.RaceType Type
            {
                get
                {
                    return Race.Type;
                }
            }

            #region INotifyPropertyChanged

            /// <summary>
            /// Handles ObjectViewModel's <see cref="INotifyPropertyChanged.PropertyChanged"/> event
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Fires <see cref="PropertyChanged"/>
            /// </summary>
            /// <param name="propertyName">Name of the property being changed</param>
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// Fires <see cref="PropertyChanged"/>, but doesn't if the property didn't actually change.
            /// </summary>
            /// <typeparam name="T">Type of the property</typeparam>
            /// <param name="field">Property storage field</param>
            /// <param name="value">Value to set property storage field to</param>
            /// <param name="propertyName">Name of the property being changed</param>
            /// <returns></returns>
            protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
            {
                if (EqualityComparer<T>.Default.Equals(field, value)) return false;
                field = value;
                OnPropertyChanged(propertyName);
                return true;
            }

            #endregion
        }

        /// <summary>
        /// A selectable date model that can be grouped by, since date isn't actually a real group thing
        /// </summary>
        public class DateFilterItem
        {
            /// <summary>
            /// Gets display name for the date item
            /// </summary>
            public string DisplayName { get; private set; }
            /// <summary>
            /// Gets the representative date of the date item
            /// </summary>
            public DateTime Value { get; private set; }
            /// <summary>
            /// Initializes a new instance of the <see cref="DateFilterItem"/> class.
            /// </summary>
            /// <param name="date">Date to create it with</param>
            public DateFilterItem(DateTime date)
            {
                // The label comes from a shared formatter. Value keeps the exact DateTime that is
                // used for matching.
                DisplayName = Vitesse.Lib.DateFormatter.Date(date, true);
                Value = date;
            }
        }

        /// <summary>
        /// A selectable group model that can ge grouped by, since <see cref="Race.Group"/> isn't a collection
        /// </summary>
        public class GroupFilterItem
        {
            /// <summary>
            /// Gets display name for the group item
            /// </summary>
            public string DisplayName { get; private set; }
            /// <summary>
            /// Gets the representative value of the group item
            /// </summary>
            public RaceGroup Value { get; private set; }
            /// <summary>
            /// Initializes a new instance of the <see cref="GroupFilterItem"/> class.
            /// </summary>
            /// <param name="group">Initial value to set <see cref="DisplayName"/>, <see cref="Value"/> to</param>
            public GroupFilterItem(RaceGroup group)
            {
                if (group != null)
                    DisplayName = group.Name;
                else
                    DisplayName = "<none>";
                Value = group;
            }
        }
    }

    /// <summary>
    /// Backing data model for the duplicate list, refreshes every time the participants list
    /// is refreshed
    /// </summary>
    internal class ResolvedDuplicatesList : IEnumerable<ResolvedDuplicatesList.ResolvedDuplicatesListEntry>
    {
        private List<ResolvedDuplicatesListEntry> duplicates = new List<ResolvedDuplicatesListEntry>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolvedDuplicatesList"/> class.
        /// </summary>
        /// <param name="participants">Participants list</param>
        public ResolvedDuplicatesList(Participants participants)
        {
            // Entries are grouped by duplicate key in ascending order. Within each group, the
            // current holder of the number comes first and is followed by each participant listed
            // as a duplicate.
            foreach (var dupPair in participants.DuplicateNumbers.OrderBy(kvp => kvp.Key))
            {
                RaceNumberDuplicate dups = dupPair.Value;
                // A number that no current participant holds adds no holder entry, and only its
                // listed duplicates appear.
                var originalParticipant = participants.ByNumber(dups.RaceNumber);
                if (originalParticipant != null)
                {
                    duplicates.Add(new ResolvedDuplicatesListEntry(dups.RaceNumber, originalParticipant));
                }
                foreach (var dupParticipant in dups.Participants)
                {
                    duplicates.Add(new ResolvedDuplicatesListEntry(dups.RaceNumber, dupParticipant));
                }
            }
        }

        #region IEnumerable<ResolvedDuplicatesListEntry>

        /// <summary>
        /// Creates an enumerator for the wrapped list
        /// </summary>
        /// <returns>Enumerator for wrapped list</returns>
        public IEnumerator<ResolvedDuplicatesListEntry> GetEnumerator()
        {
            return duplicates.GetEnumerator();
        }

        private System.Collections.IEnumerator GetEnumeratorT()
        {
            return GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumeratorT();
        }

        private int IndexOf(ResolvedDuplicatesListEntry t)
        {
            return duplicates.IndexOf(t);
        }

        #endregion

        /// <summary>
        /// Backing entry for the duplicate list
        /// </summary>
        public struct ResolvedDuplicatesListEntry
        {
            /// <summary>
            /// Gets original number and whether it stayed the same,
            /// was overridden by a other participant,
            /// or was updated by server
            /// </summary>
            public OriginalNumberType OriginalNumber { get; private set; }
            private Participant Participant { get; set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="ResolvedDuplicatesListEntry"/> struct.
            /// </summary>
            /// <param name="originalNumber">Original number for the participant tehy used to be registered in,
            /// this can be used to indicate a server's guess in a real duplicate situation where there is no popular vote</param>
            /// <param name="participant">Participant assigned the original number</param>
            public ResolvedDuplicatesListEntry(uint originalNumber, Participant participant)
            {
                // OriginalKept is true only if the participant still holds the number. A
                // participant renumbered away from it shows false.
                OriginalNumber = new OriginalNumberType(originalNumber, participant.RaceNumber == originalNumber);
                Participant = participant;
            }
            /// <summary>
            /// Gets participant's name
            /// </summary>
            public string Name
            {
                get
                {
                    // This struct keeps the Participant reference, so Name and the other fields
                    // are read live. A participant renumbered later shows its new FinalNumber.
                    return Participant.Name;
                }
            }
            /// <summary>
            /// Gets participant's IOC
            /// </summary>
            public string IOC
            {
                get
                {
                    return Participant.IOC;
                }
            }
            /// <summary>
            /// Gets participant's age class
            /// </summary>
            public string AgeClass
            {
                get
                {
                    return Participant.AgeClass;
                }
            }
            /// <summary>
            /// Gets whether the participant is male
            /// </summary>
            public bool Male
            {
                get
                {
                    return Participant.Male;
                }
            }
            /// <summary>
            /// Gets participant's current number.
            /// This is the latest and greatest number, and the number they are now reigstered in
            /// </summary>
            public uint FinalNumber
            {
                get
                {
                    return Participant.RaceNumber;
                }
            }

            /// <summary>
            /// Tells if the number was the original one the participant came in with, or the server's guess for the updated number
            /// </summary>
            public struct OriginalNumberType
            {
                /// <summary>
                /// Gets original number
                /// </summary>
                public uint Number { get; private set; }
                /// <summary>
                /// Gets wehter the original number was kept
                /// </summary>
                public bool OriginalKept { get; private set; }
                /// <summary>
                /// Initializes a new instance of the <see cref="OriginalNumberType"/> struct.
                /// </summary>
                /// <param name="number"></param>
                /// <param name="originalKept">Gets wehter the original number was kept or updated by server</param>
                public OriginalNumberType(uint number, bool originalKept)
                {
                    Number = number;
                    OriginalKept = originalKept;
                }
            }
        }
    }
}
