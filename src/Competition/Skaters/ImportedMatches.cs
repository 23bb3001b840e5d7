using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Vitesse.Competition.Races;
using Vitesse.Data.Skaters;
using Vitesse.Lib;


namespace Vitesse.Competition.Skaters
{
    /// <summary>
    /// ImportedMatches<TM> matches a row in imported spreadsheet data to a skater or skaters in a skater list, and displays the
    /// matched skater and remaining potential matches in two columns of a DataPresenter.  Each row is then
    /// represented as an individual row in that presenter with the imported data as parent and the data from
    /// matched skaters as children.  Users can change which class (if any) a row matches to manually.
    /// </summary>
    /// <typeparam name="TMatch">Type of skater for input data to be matched to. eg. ISkaterMatch</typeparam>
    internal abstract class ImportedMatches<TMatch> : INotifyPropertyChanged, IEnumerable<ImportedMatch<TMatch>>, IEnumerable, INotifyCollectionChanged where TMatch : class, ISkaterMatch
    {
        public ImportedMatches(bool familyNameFirst = true, ImportedAgeType ageType = ImportedAgeType.AgeClass,
            bool allowDuplicates = false, bool setRaceNumbers = false, ImportFormat format = null)
        {
            FamilyNameFirst = familyNameFirst;
            AgeType = ageType;
            AllowDuplicates = allowDuplicates;
            SetRaceNumbers = setRaceNumbers;
            Format = format;
        }
        /// <summary>
        /// List representing all potential/confirmed matches for each row achieved.
        /// </summary>
        protected List<ImportedMatch<TMatch>> MatchList { get; set; } = new List<ImportedMatch<TMatch>>();
        /// <summary>
        /// Dictionary keeping track of which skaters have rows with matches for them.  Used to determine
        /// whether a previously matched skater is matched to another row, and prompts user if already matched.
        /// </summary>
        protected Dictionary<TMatch, List<ImportedMatch<TMatch>>> MatchedSkaters { get; set; } = new Dictionary<TMatch, List<ImportedMatch<TMatch>>>();

        private bool familyNameFirst;
        /// <summary>
        /// Do names appear family name first.
        /// </summary>
        public bool FamilyNameFirst
        {
            get { return familyNameFirst; }
            set
            {
                // A single name column lets the caller choose the order; with separate family and
                // given name columns the order is fixed by the format, so any other value passed
                // in is ignored.
                if (Format == null || Format.ColumnPresent(ImportFormat.ColumnType.Name))
                {
                    SetField(ref familyNameFirst, value);
                }
                else
                {
                    SetField(ref familyNameFirst, Format.FamilyNameFirst);
                }
            }
        }
        private ImportedAgeType ageType;
        /// <summary>
        /// Is age column date of birth or age class.
        /// </summary>
        public ImportedAgeType AgeType { get { return ageType; } set { SetField(ref ageType, value); } }

        private ImportFormat format;
        public ImportFormat Format
        {
            get { return format; }
            set
            {
                // A null format always falls back to the shared default, so Format is never null
                // after construction.
                if (value == null)
                    value = ImportFormats.GetInstance().DefaultFormat;
                // Format is assigned last in the constructor, so when it changes it overrides the
                // familyNameFirst argument with the format's own order.
                if (SetField(ref format, value))
                    FamilyNameFirst = format.FamilyNameFirst;
            }
        }

        /// <summary>
        /// List to match against.
        /// </summary>
        protected abstract ISkaterMatchList<TMatch> SourceList { get; }
        /// <summary>
        /// Should duplicate imports be allowed into the source list.
        /// </summary>
        protected bool AllowDuplicates { get; private set; }
        /// <summary>
        /// Should we import race numbers.  If skater already exists in source, but has differnet race number,
        /// delete existing entry and create new with extra info.
        /// </summary>
        protected bool SetRaceNumbers { get; private set; }

        protected abstract void ImportSkater(TMatch skater, string club = "");

        public ImportedMatch<TMatch> ExistingMatch(TMatch skater)
        {

            // With duplicates allowed this always returns null, so no row is ever told a skater is
            // taken and one skater may be matched to several rows.
            if (!AllowDuplicates && MatchedSkaters.ContainsKey(skater))
            {
                // Lists in MatchedSkaters are never left empty, so the first row holding the
                // skater always exists here.
                return MatchedSkaters[skater][0];
            }

            return null;
        }
        /// <summary>
        /// Add a skater to the match list with all browsable imported data.
        /// </summary>
        /// <param name="name">Name of skater in spreadsheet</param>
        /// <param name="ioc">IOC code in spreadsheet</param>
        /// <param name="age">Date of birth or age class of skater in spreadsheet</param>
        /// <param name="raceNumber">Race number in spreadsheet</param>
        /// <param name="club">Club name according to spreadsheet</param>
        public virtual void Add(string name, string ioc, string age, uint raceNumber = 0, string club = "")
        {
            // Add all possible information to MatchList entry
            ImportedMatch<TMatch> newMatch = new ImportedMatch<TMatch>(name, ioc, age, raceNumber, club);
            // Subscribed before FindMatch so an automatic match made during the search is already
            // recorded in MatchedSkaters; later rows then see this skater as taken.
            newMatch.MatchChanged += MatchChanged;

            // Try find match using spreadsheet entry properties
            newMatch.FindMatch(SourceList, FamilyNameFirst, AgeType, ExistingMatch);

            // Save new match instance in the list
            MatchList.Add(newMatch);

            // Send notification out that the following row has arrived at table presenter
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newMatch));
        }
        /// <summary>
        /// Remove a skater wholesale from matched presenter
        /// </summary>
        /// <param name="m">Row to be removed.</param>
        protected void Remove(ImportedMatch<TMatch> m)
        {
            // No longer need to listen to change events
            m.MatchChanged -= MatchChanged;
            if (m.MatchIsSet)
            {
                // Removed explicitly because the handler was just detached, so the MatchChanged
                // raised by Clear below would no longer update the dictionary.
                MatchedSkatersRemove(m.Match, m);
            }
            // Tell the match object to bin all data
            m.Clear();

            // Remove from list for data presenter to register entry deletion.
            MatchList.Remove(m);
        }
        /// <summary>
        /// Match all uncomfirmed matches in match list.
        /// </summary>
        public virtual void MatchAll(bool recheck = false)
        {
            // Loop through all unmatched rows, checking for match candidates.
            foreach (var e in MatchList)
            {
                // Non-short-circuit OR; with recheck every row is searched again and loses its
                // current match first.
                if (!e.MatchIsSet | recheck)
                {
                    e.FindMatch(SourceList, FamilyNameFirst, AgeType, ExistingMatch, recheck);
                }
            }
        }
        /// <summary>
        /// Event fired whenever a match changed/assigned.  This changes the total matches per skater and their own match
        /// lists.
        /// </summary>
        protected void MatchChanged(ImportedMatch<TMatch> sender, ImportedMatch<TMatch>.MatchChangedEventArgs args)
        {
            // Moves the row from the old skater's list to the new one's, keeping MatchedSkaters in
            // step with every row's Match.
            if (args.OldMatch != null && MatchedSkaters.ContainsKey(args.OldMatch))
            {
                MatchedSkatersRemove(args.OldMatch, sender);
            }
            if (args.NewMatch != null)
            {
                MatchedSkatersAdd(args.NewMatch, sender);
            }
        }
        #region Import Methods
        /// <summary>
        /// Start import process out of sourceList and into app programs.  Only import confirmed matches, ignoring unmatched or
        /// with potential matches.  Remove all rows with a match from the match list and match presenter.
        /// </summary>
        public void DoImport()
        {
            List<ImportedMatch<TMatch>> imported = new List<ImportedMatch<TMatch>>();
            List<ImportedMatch<TMatch>> withNumbers = new List<ImportedMatch<TMatch>>();
            // Import using race numbers, select those with race numbers and split out any whcih have existing numbers.  Add them all back if race numbers are not being set.
            foreach (var candidate in MatchList)
            {
                // Race numbers are only used when enabled and the format has the column; otherwise
                // every matched row imports without a number.
                if (SetRaceNumbers && Format.ColumnPresent(ImportFormat.ColumnType.RaceNumber))
                {
                    if (candidate.MatchIsSet)
                    {
                        // Rows whose number is already taken by an existing participant are held
                        // back until every free number has been placed.
                        if (!RaceNumberConflict(candidate.RaceNumber))
                        {
                            ImportSkaterWithNumber(candidate.Match, candidate.RaceNumber, candidate.Club);
                            imported.Add(candidate);
                        }
                        else
                        {
                            // Unmatched rows are never imported and stay in the list for the user.
                            withNumbers.Add(candidate);
                        }
                    }
                }
                else if (candidate.MatchIsSet)
                {
                    ImportSkater(candidate.Match, candidate.Club);
                    imported.Add(candidate);
                }
            }
            // Any skaters with existing race numbers are done secondly after new entries are added.  Thus creating a rolling effect to accommodate cascading race numbers.
            foreach (var candidate in withNumbers)
            {
                // Deferred rows are imported with their numbers regardless of conflict; what
                // happens to the clash is left to the participant list.
                ImportSkaterWithNumber(candidate.Match, candidate.RaceNumber, candidate.Club);
                imported.Add(candidate);
            }
            // Remove ImportedMatch from list of potential matches after importing.
            foreach (var removeRow in imported)
            {
                // Rows are removed after the loops, because removing inside a foreach over
                // MatchList would invalidate its enumerator.
                Remove(removeRow);
            }
            imported.Clear();

            // Notify change to column listener for remaining unmatched skaters
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        protected virtual void ImportSkaterWithNumber(TMatch skater, uint raceNumber, string club = "")
        {
            ImportSkater(skater, club);
        }
        protected virtual bool RaceNumberConflict(uint raceNumber)
        {
            // Base behaviour reports no conflicts, so every numbered row is imported in the first
            // pass.
            return false;
        }
        #endregion

        #region Paste Methods
        /// <summary>
        /// Split pasted spreadsheet text into rows and columns according to the import format, and add each row
        /// with a name to the match list.
        /// </summary>
        /// <param name="text">Text pasted from a spreadsheet</param>
        public void Paste(string text)
        {
            string line;
            foreach (string row in PasteHelper.RowsSplit(text))
            {
                line = row.Trim();
                // Skip empty lines
                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }
                // Skip comment lines
                if (Format.CommentChars.Contains(line[0].ToString()))
                {
                    continue;
                }

                List<string> columns = PasteHelper.ColumnsSplit(row.TrimStart(' ').TrimEnd(), Format.Separator);
                // Rows whose first column is blank are skipped, even when the name lies in another
                // column.
                if (string.IsNullOrWhiteSpace(columns[0]))
                {
                    continue;
                }

                string name = null;
                string ioc = "";
                string age = "";
                uint raceNumber = 0;
                string club = "";

                // Name either in a single column, or split over family and given name columns
                if (Format.ColumnPresent(ImportFormat.ColumnType.Name))
                {
                    int nameIndex = Format.ColumnIndex(ImportFormat.ColumnType.Name);
                    // Short rows leave the field at its default instead of throwing; a missing
                    // name leaves name null and the row is not added.
                    if (columns.Count > nameIndex)
                    {
                        name = PasteHelper.PasteCleanup(columns[nameIndex]);
                    }
                }
                else
                {
                    int familyNameIndex = Format.ColumnIndex(ImportFormat.ColumnType.FamilyName);
                    int givenNameIndex = Format.ColumnIndex(ImportFormat.ColumnType.GivenName);
                    // Both name columns must be present; if one index is negative the other still
                    // has to fit, and a negative index then throws when read.
                    if (columns.Count > Math.Max(familyNameIndex, givenNameIndex))
                    {
                        if (Format.FamilyNameFirst)
                        {
                            name = PasteHelper.PasteCleanup(columns[familyNameIndex] + " " + columns[givenNameIndex]);
                        }
                        else
                        {
                            name = PasteHelper.PasteCleanup(columns[givenNameIndex] + " " + columns[familyNameIndex]);
                        }
                    }
                }

                if (Format.ColumnPresent(ImportFormat.ColumnType.IOC))
                {
                    int iocIndex = Format.ColumnIndex(ImportFormat.ColumnType.IOC);
                    if (columns.Count > iocIndex)
                    {
                        ioc = PasteHelper.PasteCleanup(columns[iocIndex]);
                    }
                }

                if (Format.ColumnPresent(ImportFormat.ColumnType.AgeClass))
                {
                    int ageIndex = Format.ColumnIndex(ImportFormat.ColumnType.AgeClass);
                    if (columns.Count > ageIndex)
                    {
                        age = PasteHelper.PasteCleanup(columns[ageIndex]);
                    }
                }

                if (Format.ColumnPresent(ImportFormat.ColumnType.RaceNumber))
                {
                    int raceNumberIndex = Format.ColumnIndex(ImportFormat.ColumnType.RaceNumber);
                    if (columns.Count > raceNumberIndex)
                    {
                        // A number that fails to parse leaves raceNumber at 0, the same as no
                        // number.
                        uint.TryParse(columns[raceNumberIndex], out raceNumber);
                    }
                }

                if (Format.ColumnPresent(ImportFormat.ColumnType.Club))
                {
                    int clubIndex = Format.ColumnIndex(ImportFormat.ColumnType.Club);
                    if (columns.Count > clubIndex)
                    {
                        club = PasteHelper.PasteCleanup(columns[clubIndex]);
                    }
                }

                if (name != null)
                {
                    Add(name, ioc, age, raceNumber, club);
                }
            }
        }
        #endregion

        #region Clear Methods
        public void Clear()
        {
            // Clearing each row first raises MatchChanged, which empties MatchedSkaters before the
            // rows themselves are dropped.
            ClearMatches();

            MatchList.Clear();

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        public void ClearMatches()
        {
            foreach (var m in MatchList)
            {
                m.Clear();
            }
        }
        #endregion

        #region Convenience Methods
        /// <summary>
        /// Count of the amount of rows of information imported.
        /// </summary>
        public int Count { get { return MatchList.Count; } }
        /// <summary>
        /// Amount of skaters that have been matched with skaters.
        /// </summary>
        public int MatchedCount
        {
            get
            {
                int cnt = 0;
                foreach (KeyValuePair<TMatch, List<ImportedMatch<TMatch>>> kv in MatchedSkaters)
                {
                    // Counts rows, not skaters: with duplicates allowed one skater matched by two
                    // rows adds 2.
                    cnt += kv.Value.Count;
                }
                return cnt;
            }
        }
        /// <summary>
        /// Retrieve a list of all skaters that have not been matched yet, and optionaly, skip those with potential
        /// matches.
        /// </summary>
        /// <param name="skipPotential">Skip skater list with potential matches.</param>
        /// <returns>List of entries without a confirmed match.</returns>
        public IEnumerable<ImportedMatch<TMatch>> UnmatchedSkaters(bool skipPotential = false)
        {
            //Get unmatched, maybe unskipped skaters.  Hidden option used when a skater already exists in result list and
            //is going to be assigned its race number automatically.
            List<ImportedMatch<TMatch>> unmatched = new List<ImportedMatch<TMatch>>();
            foreach (var skater in MatchList)
            {
                if (!skater.MatchIsSet)
                {
                    if (!skipPotential || skater.Potential.Count == 0)
                    {
                        unmatched.Add(skater);
                    }
                }
            }
            return unmatched;
        }
        /// <summary>
        /// Possibly still rows with potential matches to be matched manually, or no match at all.
        /// </summary>
        public bool UnmatchedPresent { get { return !(Count == MatchedCount); } }
        #endregion

        #region Manage list of matches for each skater - well skaters that have been matched with, not all skaters.
        protected void MatchedSkatersRemove(TMatch skater, ImportedMatch<TMatch> match)
        {
            if (MatchedSkaters.ContainsKey(skater))
            {
                if (MatchedSkaters[skater].Contains(match))
                {
                    MatchedSkaters[skater].Remove(match);
                    // Empty lists are dropped so ContainsKey in ExistingMatch means a row still
                    // holds the skater.
                    if (MatchedSkaters[skater].Count == 0)
                    {
                        MatchedSkaters.Remove(skater);
                    }
                }
            }
        }
        protected void MatchedSkatersAdd(TMatch skater, ImportedMatch<TMatch> match)
        {
            if (!MatchedSkaters.ContainsKey(skater))
            {
                MatchedSkaters[skater] = new List<ImportedMatch<TMatch>>();
            }
            // Guards against the same row being listed twice for one skater.
            if (!MatchedSkaters[skater].Contains(match))
            {
                MatchedSkaters[skater].Add(match);
            }
        }

        public enum SourceFilterType
        {
            [Description("All")]
            All,
            [Description("Women")]
            Ladies,
            [Description("Men")]
            Men
        }
        public static EnumDescriptions<SourceFilterType> SourceFilterDescriptions = new EnumDescriptions<SourceFilterType>();

        /// <summary>
        /// Choose whether source list should be filtered so as to only search those skaters of a certain gender and will usually
        /// need a refreshing after changing source.
        /// </summary>
        public abstract SourceFilterType SourceFilter { get; set; }

        public static SourceFilterType SourceFilterFromRaceType(Race.RaceType raceType)
        {
            switch (raceType)
            {
                case Race.RaceType.Ladies: return SourceFilterType.Ladies;
                case Race.RaceType.Men: return SourceFilterType.Men;
                default: return SourceFilterType.All;
            }
        }
        #endregion

        #region Property Helper Methods
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        #endregion

        #region Collection Helper Methods
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }
        #endregion

        #region Enumerator Methods

        public IEnumerator<ImportedMatch<TMatch>> GetEnumerator()
        {
            return MatchList.GetEnumerator();
        }
        private IEnumerator GetEnumeratorT() { return GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumeratorT();
        }

        private int IndexOf(ImportedMatch<TMatch> t)
        {
            return MatchList.IndexOf(t);
        }
        #endregion
    }
    /// <summary>
    /// Takes the Import match function and uses <see cref="ImportedMatchNum{TMatch}"/> specialisation which adds race number matching functionality.
    /// If the race number column is missing, the rest of the skater info is used to find a match instead.
    /// </summary>
    /// <typeparam name="TMatch"></typeparam>
    internal abstract class ImportedMatchesNum<TMatch> : ImportedMatches<TMatch> where TMatch : class, ISkaterMatchNum
    {
        #region Collections
        protected abstract ISkaterMatchListNum<TMatch> SourceListNum { get; }
        #endregion

        public ImportedMatchesNum(bool familyNameFirst = true, ImportedAgeType ageType = ImportedAgeType.AgeClass, bool allowDuplicates = false, bool setRaceNumbers = false, ImportFormat format = null)
            : base(familyNameFirst, ageType, allowDuplicates, setRaceNumbers, format)
        {
        }
        public override void Add(string name, string ioc, string age, uint raceNumber = 0, string club = "")
        {
            // If race number column isn't present, then skip over the rest of the function and parent class methods.
            if (!Format.ColumnPresent(ImportFormat.ColumnType.RaceNumber))
            {
                // The club is not passed on, so rows added through this path always get an empty
                // club.
                base.Add(name, ioc, age, raceNumber);
                return;
            }

            // Add all possible information to MatchList entry
            var newMatch = new ImportedMatchNum<TMatch>(name, ioc, age, raceNumber);
            newMatch.MatchChanged += MatchChanged;

            // Try find match using spreadsheet entry properties
            newMatch.FindMatchByNumber(SourceListNum, ExistingMatch);

            // Save new match instance in the list
            MatchList.Add(newMatch);

            // Send notification out that the following row has arrived at table presenter
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newMatch));
        }
        public override void MatchAll(bool recheck=false)
        {// If race number column is not present, skip this function and the base classes.
            if (!Format.ColumnPresent(ImportFormat.ColumnType.RaceNumber))
            {
                base.MatchAll(recheck);
                return;
            }

            // Loop through all unmatched rows, checking for match candidates.
            foreach (var e in MatchList)
            {
                // Rows added before the race number column existed are plain ImportedMatch objects
                // and are skipped here.
                if (e is ImportedMatchNum<TMatch> num)
                {
                    if (!num.MatchIsSet | recheck)
                    {
                        num.FindMatchByNumber(SourceListNum, ExistingMatch, recheck);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Same as ImportedMatch<TM>, but with race numbers as well as name to match against, and any race skater, not just matches from
    /// a skater list.
    /// </summary>
    /// <typeparam name="TMatch">Type of skater for input data to be matched to. eg. ISkaterMatch</typeparam>
    internal class ImportedMatchNum<TMatch> : ImportedMatch<TMatch> where TMatch : class, ISkaterMatchNum
    {
        public ImportedMatchNum(string name = "", string ioc = "", string age = "", uint raceNumber = 0)
            : base(name, ioc, age, raceNumber)
        { }
        /// <summary>
        /// Similar to find match, but only match on race number.
        /// </summary>
        /// <param name="source">List to search for race numbers</param>
        /// <param name="alreadyMatched">function to check if an existing match exists</param>
        /// <param name="recheck">Should the search clear existing match, or start with fresh search.</param>
        public void FindMatchByNumber(ISkaterMatchListNum<TMatch> source, Func<TMatch, ImportedMatch<TMatch>> alreadyMatched = null, bool recheck = false)
        {
            // Select skaters only with the same racenumber
            IEnumerable<TMatch> subset = null;
            // Deferred query as in FindMatch; each Count() and First() re-runs it against the
            // source.
            subset = from skater in source
                     where skater.RaceNumber == RaceNumber
                     orderby skater.Name, skater.IOC, skater.AgeClass
                     select skater;
            PotentialClear();
            if (recheck)
            {
                MatchClear();
            }

            int candidates = subset.Count();
            // Save all possible candidates to be selected from.
            if (candidates > 1)
            {
                foreach (var potentialCandidate in subset)
                {
                    PotentialAdd(potentialCandidate);
                }
            }
            // Choose only number match.
            else if (candidates == 1)
            {
                if (Match == null)
                {
                    MatchSet(subset.First(), alreadyMatched, true);
                }
                else if (Match != subset.First())
                {
                    PotentialAdd(subset.First());
                }
            }
        }
    }
    /// <summary>
    /// Competition specialisation of ImportedMatches used for programs participants receiving race numbers
    /// </summary>
    internal class ImportedParticipants : ImportedMatches<SkaterListEntry>
    {
        #region Collections
        public Competition Competition { get; private set; }
        public SkaterListView Source { get; private set; }
        #endregion

        #region Constructor
        public ImportedParticipants(Competition competition)
            : base(true, ImportedAgeType.AgeClass, false, true, ImportFormats.GetInstance().ParticipantsFormat)
        {
            Competition = competition;
            // Matching is against the shared skater list rather than the competition's
            // participants.
            Source = new SkaterListView(SkaterList.GetInstance(), null, true);
        }
        #endregion
        protected override ISkaterMatchList<SkaterListEntry> SourceList { get { return Source; } }

        #region SourceFilter
        private SourceFilterType sourceFilter;
        public override SourceFilterType SourceFilter
        {
            get { return sourceFilter; }
            set
            {
                if (SetField(ref sourceFilter, value))
                {
                    switch (sourceFilter)
                    {
                        case SourceFilterType.Ladies: Source.Male = false; break;
                        case SourceFilterType.Men: Source.Male = true; break;
                        default: Source.Male = null; break;
                    }
                    // Changing the gender filter changes which skaters can be found, so every
                    // existing match is dropped and matching is run again.
                    ClearMatches();
                    MatchAll();
                }
            }
        }
        #endregion

        protected override void ImportSkater(SkaterListEntry skater, string club = "")
        {
            // A race number of 0 is passed for skaters imported without a number.
            Participant participant = new Participant(Competition.Participants, skater, null, RaceNumberGenerator.Unassigned);
            participant.Info.Club = club;
            Competition.Participants.Add(participant);
        }
        protected override void ImportSkaterWithNumber(SkaterListEntry skater, uint raceNumber, string club = "")
        {
            Participant participant = new Participant(Competition.Participants, skater, null, raceNumber);
            participant.Info.Club = club;
            Competition.Participants.Add(participant);
        }
        protected override bool RaceNumberConflict(uint raceNumber)
        {
            // A non-null result means the number already belongs to a participant, so that row is
            // deferred to the second import pass.
            return (Competition.Participants.RaceNumbers.IsNumberAssigned(raceNumber) != null);
        }
    }
}
