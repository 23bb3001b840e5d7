using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;

using Vitesse.Data.Skaters;
using Vitesse.Lib;


namespace Vitesse.Competition.Skaters
{
    /// <summary>
    /// ImportedMatch<TM> matches a row in imported spreadsheet data to a skater or skaters in a skater list, and displays the
    /// matched skater and remaining potential matches in two columns of a DataPresenter.  This row is then
    /// represented as an individual row in that presenter with the imported data as parent and the data from
    /// matched skaters as children.  Users can change which class (if any) a row matches to manually.
    /// </summary>
    /// <typeparam name="TMatch">Type of skater for input data to be matched to. eg. ISkaterMatch</typeparam>
    internal class ImportedMatch<TMatch> : INotifyPropertyChanged where TMatch : class, ISkaterMatch
    {
        /// <summary>
        /// Initialise imported match from coulmn data
        /// </summary>
        /// <param name="name">name of skater to match</param>
        /// <param name="ioc">IOC code</param>
        /// <param name="age">computer readable date of birth if available, else age class</param>
        /// <param name="raceNumber">race number to be stored for race and results</param>
        /// <param name="club">name of club the skater is representing</param>
        public ImportedMatch(string name = "", string ioc = "", string age = "", uint raceNumber = 0, string club = "")
        {
            Name = name;
            IOC = ioc;
            Age = age;
            RaceNumber = raceNumber;
            Club = club;
        }

        private string name;
        /// <summary>
        /// Name imported from spreadsheet.
        /// </summary>
        public virtual string Name { get { return name; } set { SetField(ref name, value); } }
        private string ioc;
        /// <summary>
        /// IOC code from spreadsheet.
        /// </summary>
        public virtual string IOC { get { return ioc; } set { SetField(ref ioc, value); } }
        private string club;
        /// <summary>
        /// Club name from spreadsheet.
        /// </summary>
        public virtual string Club { get { return club; } set { SetField(ref club, value); } }
        private string age;
        /// <summary>
        /// Computer readable date of birth if available, else age class.
        /// </summary>
        public virtual string Age { get { return age; } set { SetField(ref age, value); } }
        private uint raceNumber;
        public virtual uint RaceNumber { get { return raceNumber; } set { SetField(ref raceNumber, value); } }
        private TMatch match;
        /// <summary>
        /// Class instance matched.
        /// </summary>
        public TMatch Match
        {
            get { return match; }
            protected set
            {
                // Captured before the assignment so MatchChanged can report both the previous and
                // the new skater; listeners use the old value to drop this row from their
                // per-skater bookkeeping.
                var oldMatch = match;
                // OnMatchChanged fires only when SetField reports a real change, so assigning the
                // same skater again raises no event.
                if (SetField(ref match, value))
                {
                    OnMatchChanged(oldMatch, match);
                }
            }
        }
        /// <summary>
        /// Update Match, alert user about deletion of existing matches.
        /// </summary>
        /// <param name="skater">New match value for property Match.</param>
        /// <param name="alreadyMatched">function returning already matched skaters</param>
        /// <param name="autoMatch">Did result of assignment pass validation process used for automatically matching a batch.</param>
        public bool MatchSet(TMatch skater, Func<TMatch, ImportedMatch<TMatch>> alreadyMatched = null, bool autoMatch = false)
        {
            // Replacement needs to delete all existing match
            if (skater == null)
            {
                // A null skater is treated as a request to unmatch, so the duplicate check below
                // is skipped entirely.
                MatchClear();
            }
            else if (Match != skater)
            {
                // Check already matched to a skater?
                if (alreadyMatched != null)
                {
                    // The lookup returns the row already holding this skater, or null when none
                    // does or when duplicates are allowed by the caller's policy.
                    var existingMatch = alreadyMatched(skater);
                    if (existingMatch != null)
                    {
                        // Already matched and batch matching, stop now.
                        if (autoMatch)
                        {
                            // During automatic matching a skater already taken by another row is
                            // never stolen; this row stays unmatched and the method reports false.
                            return false;
                        }
                        // Already matched, but not batch matching.  Prompt user for potential wrongdoing
                        if (MessageBox.Show(skater.Name + " already matched to " + existingMatch.Name + ". Reassign?", "Already Matched", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                        {
                            // Clear previous match if user confirms reassign
                            existingMatch.MatchClear();
                        }
                        else
                        {
                            // Abort assignment if user cancels process.
                            return false;
                        }
                    }
                }

                // Reached only when the skater is unclaimed or the user agreed to reassign, in
                // which case the other row has already been cleared and its MatchChanged has
                // already fired.
                Match = skater;
            }
            // Also true when the skater was already this row's match, since nothing needed to
            // change.
            return true;
        }
        /// <summary>
        /// Clear matched skater.
        /// </summary>
        public void MatchClear()
        {
            Match = null;
        }
        /// <summary>
        /// Does matched skater exist for this result.  More efficient method of checking Match != NULL.
        /// Mostly used to update gui.
        /// </summary>
        public bool MatchIsSet { get { return Match != null; } }

        /// <summary>
        /// Candidates that share the imported name (or race number) but were not chosen
        /// automatically; the user picks from these by hand.
        /// </summary>
        private ObservableCollection<TMatch> potential = new ObservableCollection<TMatch>();
        public ObservableCollection<TMatch> Potential { get { return potential; } }
        public delegate void MatchChangedHandler(ImportedMatch<TMatch> sender, MatchChangedEventArgs args);
        public class MatchChangedEventArgs
        {
            public MatchChangedEventArgs(TMatch oldMatch, TMatch newMatch)
            {
                OldMatch = oldMatch;
                NewMatch = newMatch;
            }
            public TMatch OldMatch { get; private set; }
            public TMatch NewMatch { get; private set; }
        }
        public event MatchChangedHandler MatchChanged;
        protected void OnMatchChanged(TMatch oldMatch, TMatch newMatch)
        {
            MatchChanged?.Invoke(this, new MatchChangedEventArgs(oldMatch, newMatch));
        }
        /// <summary>
        /// Do any possible unmatched candidates exist for links.
        /// </summary>
        public bool HavePotential { get { return Potential.Count > 0; } }
        protected void PotentialClear()
        {
            Potential.Clear();
            // Raised after every clear, since the list may have gone from non-empty to empty.
            OnPropertyChanged("HavePotential");
        }
        protected void PotentialAdd(TMatch potential)
        {
            Potential.Add(potential);
            // HavePotential only flips from false to true on the first add, so later adds skip the
            // notification.
            if (Potential.Count == 1)
            {
                OnPropertyChanged("HavePotential");
            }
        }
        /// <summary>
        /// Clears match and possible matches, make this effectively the same as starting from new.
        /// </summary>
        public void Clear()
        {
            // Clearing the match first raises MatchChanged, so the owning collection forgets this
            // row before its candidates are dropped.
            MatchClear();
            PotentialClear();
        }
        /// <summary>
        /// Sanitise display of skater names to exclude potential issues with particular Western forms of naming skaters
        /// not being appropriately picked up as potential matches, and also to allow more reliable match text copy
        /// to a skaters list, etc with names in Japanese form
        /// </summary>
        /// <param name="givenName">Given name column data</param>
        /// <param name="familyName">Family name column data</param>
        /// <param name="familyNameFirst">Swap default order of names if needed, form names in Japanese form</param>
        protected string CombineName(string givenName, string familyName, bool familyNameFirst)
        {
            // Null name parts are skipped rather than printed, so a skater with only a family name
            // still gives a usable key such as "SMITH".
            string combinedName = "";

            if (familyNameFirst)
            {
                if (familyName != null)
                {
                    combinedName += familyName + " ";
                }
                if (givenName != null)
                {
                    combinedName += givenName;
                }
            }
            else
            {
                if (givenName != null)
                {
                    combinedName = givenName + " ";
                }
                if (familyName != null)
                {
                    combinedName += familyName;
                }
            }

            // Trim removes the trailing or leading space left when one part is null, and ToUpper
            // makes the comparison in FindMatch case-insensitive; "Anna" and "de Vries" give "ANNA
            // DE VRIES".
            return combinedName.Trim().ToUpper();
        }


        /// <summary>
        /// Search sourceList for potential (or explicit) matches for this particular instance.  Results of
        /// search are saved in Match and Potential.
        /// </summary>
        /// <param name="source">List to search for matches</param>
        /// <param name="familyNameFirst">Do names appear family name first</param>
        /// <param name="ageType">Is the age column recorder as date of birth, or age class</param>
        /// <param name="alreadyMatched">Matching already occurred for skater in source</param>
        /// <param name="recheck">Research for a match if a match already exists</param>
        public void FindMatch(ISkaterMatchList<TMatch> source, bool familyNameFirst = false, ImportedAgeType ageType = ImportedAgeType.AgeClass, Func<TMatch, ImportedMatch<TMatch>> alreadyMatched = null, bool recheck = false)
        {
            // Select skaters that all have the same name
            IEnumerable<TMatch> subset = null;
            // Deferred LINQ query: it is re-evaluated by each Count() and First() below, so the
            // source list must not change while this method runs.
            subset = from skater in source
                     where CombineName(skater.GivenName, skater.FamilyName, familyNameFirst).Equals(Name.ToUpper())
                     orderby skater.Name, skater.IOC, skater.AgeClass
                     select skater;

            // Candidates are rebuilt on every search; an existing match is only dropped when
            // recheck is set, so a manual choice survives a normal re-run.
            PotentialClear();
            if (recheck)
            {
                MatchClear();
            }  

            // With no name hit at all, the row is left without match or candidates.
            int candidates = subset.Count();
            // Save all possible candidates to be selected from.
            if (candidates > 1)
            {
                foreach (var potentialCandidate in subset)
                {
                    PotentialAdd(potentialCandidate);
                }

                // Pick best candidate skater from name matched group.
                if (Match == null)
                {
                    // Only tries to narrow the group when nothing is matched yet; a match kept
                    // from before is left as it is, with the whole group listed as candidates.
                    SelectBest(alreadyMatched, ageType);
                }
            }
            // Choose only name match.
            else if (candidates == 1)
            {
                if (Match == null)
                {
                    // Passing autoMatch as true means a skater already claimed by another row is
                    // silently left unassigned here instead of prompting the user.
                    MatchSet(subset.First(), alreadyMatched, true);
                }
                else if (Match != subset.First())
                {
                    // A single hit that differs from the kept match is offered as a candidate
                    // rather than replacing it.
                    PotentialAdd(subset.First());
                }
            }

        }
        /// <summary>
        /// Select the best match for a skater that exists in source.  Use IOC code and age or date of birth
        /// information from spreasheet and starting/result list.
        /// </summary>
        /// <param name="alreadyMatched">Matching already occurred for skater in source</param>
        /// <param name="ageType">Is the age column recorder as date of birth, or age class</param>
        protected void SelectBest(Func<TMatch, ImportedMatch<TMatch>> alreadyMatched, ImportedAgeType ageType)
        {
            IList<TMatch> iocMatch = new List<TMatch>();
            // Separate any ioc matches
            foreach (var candidate in Potential)
            {
                // Exact, case-sensitive comparison with the imported code; an empty imported code
                // only matches skaters whose own code is empty.
                if (candidate.IOC.Equals(this.IOC))
                {
                    iocMatch.Add(candidate);
                }
            }
            // One ioc match, select now.
            if (iocMatch.Count == 1)
            {
                var skater = iocMatch.First();

                MatchSet(skater, alreadyMatched, true);
            }
            // Choose best date match from all or ioc groups.
            else
            {
                // When several or none share the country code, narrowing continues on the country
                // group if it exists, otherwise on every candidate.
                IEnumerable<TMatch> e = (iocMatch.Count > 0 ? iocMatch : Potential);
                // The Age text decides the strategy per row: anything shaped like a year,
                // year-month or full date is compared as a birth date, everything else as an age
                // class.
                if (IsDate(Age))
                {
                    SelectBestDoB(e, alreadyMatched);
                }
                else
                {
                    SelectBestAgeClass(e, alreadyMatched);
                }
            }
        }
        protected void SelectBestAgeClass(IEnumerable<TMatch> iocMatch, Func<TMatch, ImportedMatch<TMatch>> alreadyMatched)
        {
            TMatch bestMatch = null;

            // Determine age class from age
            ParsedAgeClass foreignAge = new ParsedAgeClass(Age);

            //Skip if no data found
            if (foreignAge.Male != null)
            {
                // Compare with local data
                List<TMatch> ageClassMatch = new List<TMatch>();
                // Eliminate opposite gender from candidates
                foreach (var e in iocMatch)
                {
                    // Candidates whose gender differs from the one parsed out of the imported age
                    // class are dropped.
                    if (e.Male == foreignAge.Male)
                    {
                        ageClassMatch.Add(e);
                    }
                }

                // Try matching multiple candidates based on ageclass
                if (ageClassMatch.Count > 1)
                {
                    foreach (var d in ageClassMatch)
                    {
                        ParsedAgeClass localAge = new ParsedAgeClass(d);
                        if (localAge.AgeClass != null && localAge.AgeClass.Equals(foreignAge.AgeClass))
                        {
                            // If two skaters match, there is no clear winner, so give up.
                            if (bestMatch == null)
                            {
                                bestMatch = d;
                            }
                            else
                            {
                                bestMatch = null;
                                break;
                            }
                        }
                    }
                }
                // Its a tie, just take the first candidate's ioc will be most likely default of foreign.
                else if (ageClassMatch.Count > 0)
                {
                    // Only one candidate of the right gender remains; it is accepted when either
                    // side lacks an age class, or the local class starts with the imported one.
                    var val = ageClassMatch.First();

                    ParsedAgeClass localAgeFirst = new ParsedAgeClass(val);

                    // Existing record doesn't have ac, new record is correct age category, so we update ac
                    if (foreignAge.AgeClass == null || localAgeFirst.AgeClass == null)
                    {
                        bestMatch = val;
                    }
                    // New record matches ac category of existing (they are missing WC) so update ac
                    else if (localAgeFirst.AgeClass.StartsWith(foreignAge.AgeClass))
                    {
                        bestMatch = val;
                    }
                }
            }


            // Break & Update match from winner of tie
            if (bestMatch != null)
            {
                MatchSet(bestMatch, alreadyMatched, true);
            }
        }
        protected void SelectBestDoB(IEnumerable<TMatch> iocMatch, Func<TMatch, ImportedMatch<TMatch>> alreadyMatched)
        {
            // Dots, slashes and spaces become dashes so the text can be compared as a prefix of
            // the stored date string.
            string importedDate = StandardDateSeparators(Age);

            // Match on dob, thus far there only has to be 1 matching to qualify as match.
            List<TMatch> dobMatch = new List<TMatch>();
            foreach (var skater in iocMatch)
            {
                if (skater.DateOfBirth != null)
                {
                    // Prefix comparison lets partial dates match: "1995" or "1995-03" matches
                    // every skater whose formatted birth date starts with it.
                    if (DateFormatter.DBDate(skater.DateOfBirth.Value).StartsWith(importedDate))
                    {
                        dobMatch.Add(skater);
                    }
                }
            }

            // Only one candidate matched on dob, keep it.
            if (dobMatch.Count == 1)
            {
                // Zero or several birth-date hits leave the row unmatched for the user to resolve.
                MatchSet(dobMatch.First(), alreadyMatched, true);
            }
        }
        protected bool IsDate(string s)
        {
            string newS = StandardDateSeparators(s);

            // Dates must be year-month-day with a year from 1900 to 2099; the day is only
            // range-checked, so "2001-02-31" still counts as a date.
            Regex dateReg = new Regex(@"^(19|20)\d{2}-(0[1-9]|1[012])-(0[1-9]|[12][0-9]|3[01])$");
            Regex monthReq = new Regex(@"^(19|20)\d{2}-(0[1-9]|1[012])$");
            Regex yearReg = new Regex(@"^(19|20)\d{2}$");

            return dateReg.IsMatch(newS) || monthReq.IsMatch(newS) || yearReg.IsMatch(newS);
        }

        protected string StandardDateSeparators(string s)
        {
            // Other separators such as commas are left in, so such text is not taken as a date.
            return s.Replace(".", "-").Replace("/", "-").Replace(" ", "-");
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Unchanged values return false and raise no PropertyChanged, which is what lets Match
            // skip MatchChanged on a repeat assignment.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
