/*
 * Holds a team race's teams, keyed and kept sorted by team number. NumberAssign gives out numbers:
 * a requested number if it is free, otherwise the counter's next value. Renumber reassigns
 * contiguous numbers from NumberStart in the current order. Remove and Clear empty each team's
 * skater slots and racer before dropping it. The AutoName methods first name teams by number, then
 * by their skaters' countries or club, and add " 1", " 2" and so on when several teams share a
 * name. Every change to the set raises a Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Vitesse.Competition.Countries;

namespace Vitesse.Competition.Races.TeamRaces
{
    class Teams : INotifyCollectionChanged, IEnumerable<Team>, INotifyPropertyChanged
    {
        public const uint NumberUnassigned = 0;

        private uint numberStart;
        private uint numberNext;

        public TeamRace Race { get; private set; }

        public Teams(TeamRace race, uint numberStart = 1)
        {
            Race = race;

            // numberStart of 0 not allowed, would throw off NumberNext
            if (numberStart == NumberUnassigned)
                this.numberStart = 1;
            else
                this.numberStart = numberStart;

            this.numberNext = this.numberStart;
        }

        /// <summary>
        /// Changing NumberStart resets the counter and renumbers all teams at once.
        /// </summary>
        public uint NumberStart
        {
            get => numberStart;
            set
            {
                if (SetField(ref numberStart, value))
                {
                    numberNext = numberStart;
                    Renumber();
                }
            }
        }

        SortedDictionary<uint, Team> teams = new SortedDictionary<uint, Team>();
        public int Count { get => teams.Count; }

        /// <summary>
        /// A number with no team returns null, because the dictionary's exception is caught.
        /// </summary>
        public Team this[uint teamNumber]
        {
            get
            {
                try {
                    return teams[teamNumber];
                }
                catch {
                    return null;
                }
            }
        }

        /// <summary>
        /// Takes a zero-based position in ascending number order. An out-of-range position returns
        /// null.
        /// </summary>
        public Team AtIndex(int index)
        {
            try
            {
                var team = teams.ElementAt(index);
                return team.Value;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Only picks a number and does not add a team. Example with teams 1 and 2 and a counter of
        /// 3: a request for 2 is taken, so it gets 3 and the counter becomes 4. A request for 7
        /// gets 7 and the counter becomes 8. A later request for 5 gets 5 and the counter stays 8.
        /// </summary>
        public uint NumberAssign(uint requested = NumberUnassigned)
        {
            uint assigned;
            if (requested == NumberUnassigned || teams.ContainsKey(requested))
                assigned = numberNext++;
            else
            {
                assigned = requested;
                if (requested >= numberNext)
                    numberNext = requested + 1;
            }
            return assigned;
        }
        /// <summary>
        /// Copies the teams in ascending number order, then refills the dictionary from
        /// NumberStart. Teams 2, 5 and 9 with a start of 1 become 1, 2 and 3, and the counter ends
        /// at 4.
        /// </summary>
        public void Renumber()
        {
            var t = new List<Team>(teams.Values);
            teams.Clear();
            numberNext = NumberStart;
            foreach (var team in t)
            {
                team.Number = numberNext++;
                teams.Add(team.Number, team);
            }
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Add(Team team)
        {
            // The key is the team's current Number, so a team with the same number replaces the
            // existing entry.
            teams[team.Number] = team;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        public void Remove(Team team)
        {
            team.Skaters.Clear();
            team.Racer = null;
            // Removal looks up team.Number, so a team's number must not change while it is in the
            // collection except through Renumber.
            teams.Remove(team.Number);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        public void Remove(IEnumerable<Team> teams)
        {
            foreach (var team in teams)
                Remove(team);
        }
        public void Clear()
        {
            foreach (var team in teams.Values)
            {
                team.Skaters.Clear();
                team.Racer = null;
            }

            teams.Clear();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        public void AutoNameByNumber()
        {
            foreach (var team in teams.Values)
                team.NameByNumber();
        }
        public void AutoNameByCountry()
        {
            // Every team is first named by number. Teams without skaters keep that name.
            AutoNameByNumber();

            var mergers = new Dictionary<string, List<Team>>();

            foreach (var team in teams.Values)
            {
                if (!team.HasSkaters)
                    continue;

                string name = null;
                var countries =
                    team.Skaters.Where(s => s.Skater != null).OrderBy(s => s.Skater.Participant.Country.Abbrev)
                    .Select(s => s.Skater.Participant.Country).Distinct();
                // A single country gives its full name. Several countries give their abbreviations
                // in sorted order joined by "-", so abbreviations A and B give "A-B".
                if (countries.Count() == 1)
                    name = countries.First().Name;
                else
                {
                    foreach (var c in countries)
                    {
                        if (string.IsNullOrEmpty(name))
                            name = c.Abbrev;
                        else
                            name = name + "-" + c.Abbrev;
                    }
                }
                team.Name = name;

                if (!mergers.ContainsKey(name))
                    mergers[name] = new List<Team>();
                mergers[name].Add(team);
            }
            // Teams that end up with the same name get a suffix in ascending number order. Two
            // teams named X become "X 1" and "X 2".
            foreach (var teams in mergers)
            {
                if (teams.Value.Count > 1)
                {
                    int i = 1;
                    foreach (var team in teams.Value)
                        team.Name = team.Name + " " + i++;
                }
            }
        }
        public void AutoNameByClub()
        {
            AutoNameByNumber();

            var mergers = new Dictionary<string, List<Team>>();

            foreach (var team in teams.Values)
            {
                if (!team.HasSkaters)
                    continue;

                string name = null;
                var clubs =
                    team.Skaters.Where(s => s.Skater != null).OrderBy(s => s.Skater.Participant.Info.Club)
                    .Select(s => s.Skater.Participant.Info.Club).Distinct();
                // Only a team whose skaters all share one club is named after it. A mixed team
                // keeps its number name, and that name is still checked for duplicates below.
                if (clubs.Count() == 1)
                {
                    name = clubs.First();
                    team.Name = name;
                }
                else
                {
                    team.NameByNumber();
                    name = team.Name;
                }

                if (!mergers.ContainsKey(name))
                    mergers[name] = new List<Team>();
                mergers[name].Add(team);
            }
            foreach (var teams in mergers)
            {
                if (teams.Value.Count > 1)
                {
                    int i = 1;
                    foreach (var team in teams.Value)
                        team.Name = team.Name + " " + i++;
                }
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
                return true;
            }
            return false;
        }

        #endregion

        #region INotifyCollectionChanged

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        #endregion

        #region IEnumerable

        public IEnumerator<Team> GetEnumerator()
        {
            return teams.Values.GetEnumerator();
        }

        private IEnumerator GetEnumeratorT()
        {
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumeratorT();
        }

        #endregion

        private int IndexOf(Team t)
        {
            return this.TakeWhile(x => x != t).Count();
        }
    }
}
