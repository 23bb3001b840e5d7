/*
 * TeamPairs keeps a team race's heats in running order and exposes them by 1-based pair number.
 * Every insertion or removal renumbers the pairs after it, so each pair's Number stays equal to
 * its list position plus one. Each change raises CollectionChanged with the matching action and
 * list index. Removing a pair first clears it, which unlinks its teams from their lanes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Vitesse.Competition.Skaters;
using Vitesse.Data;

namespace Vitesse.Competition.Races.TeamRaces
{
    class TeamPairs : IHeats<TeamPair>, INotifyCollectionChanged, IEnumerable<TeamPair>
    {
        public TeamRace Race { get; private set; }
        List<TeamPair> pairs = new List<TeamPair>();

        public TeamPairs(TeamRace race)
        {
            Race = race;
        }

        public int Count
        {
            get { return pairs.Count; }
        }

        /// <summary>
        /// Pair numbers start at 1; 0, negative numbers and numbers past Count return null.
        /// </summary>
        public TeamPair this[int pairNumber]
        {
            get
            {
                if (pairNumber > 0 && pairNumber <= pairs.Count)
                    return pairs[pairNumber-1];
                return null;
            }
        }


        #region Collection Manipulation Methods

        // Renumber from pairNumber to end of collection by delta
        private void Renumber(int pairNumber, int delta)
        {
            // pairNumber is converted to a list index, so Renumber(2, 1) adds 1 to the Number of
            // every pair from index 1 onward.
            for (int n = pairNumber-1; n < pairs.Count; n++)
            {
                pairs[n].Number += delta;
            }
        }

        /// <summary>
        /// The new pair is numbered Count + 1, and its teams are set before it joins the list and
        /// the event is raised.
        /// </summary>
        public TeamPair Add(Team finishingTeam = null, Team crossingTeam = null)
        {
            var newTeamPair = new TeamPair(Race, pairs.Count + 1);
            newTeamPair.FinishingRacer.Team = finishingTeam;
            newTeamPair.CrossingRacer.Team = crossingTeam;
            pairs.Add(newTeamPair);
            OnCollectionChanged(
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Add,
                    newTeamPair));
            return newTeamPair;
        }

        public TeamPair Insert(int pairNumber, Team finishingTeam = null, Team crossingTeam = null)
        {
            // Numbers past the end append, and numbers below 1 insert at the front. Example: with
            // pairs 1 to 3, Insert(2) first turns the old pairs 2 and 3 into 3 and 4, then places
            // the new pair 2 at index 1.
            if (pairs.Count == 0 || pairNumber > pairs.Count)
                return Add(finishingTeam, crossingTeam);

            if (pairNumber < 1)
                pairNumber = 1;

            Renumber(pairNumber, 1);
            var newTeamPair = new TeamPair(Race, pairNumber);
            newTeamPair.FinishingRacer.Team = finishingTeam;
            newTeamPair.CrossingRacer.Team = crossingTeam;
            pairs.Insert(pairNumber-1, newTeamPair);
            OnCollectionChanged(
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Add,
                    newTeamPair,
                    pairNumber-1));
            return newTeamPair;
        }

        public void Remove(int pairNumber)
        {
            if (pairNumber >= 1 && pairNumber <= pairs.Count)
            {
                int index = pairNumber - 1;
                var pair = pairs[index];
                pair.Clear();
                pairs.RemoveAt(index);
                // After RemoveAt, the pair that followed now sits at this index, so renumbering
                // from pairNumber by -1 closes the gap.
                Renumber(pairNumber, -1);
                OnCollectionChanged(
                    new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Remove,
                        pair,
                        index));
            }
        }

        public void RemoveRange(int firstPairNumber, int lastPairNumber)
        {
            if (firstPairNumber < 1)
                firstPairNumber = 1;
            if (lastPairNumber > pairs.Count)
                lastPairNumber = pairs.Count;
            // Removes from the last number down, so the numbers still to be removed are not
            // shifted by earlier removals.
            for (int n = lastPairNumber; n >= firstPairNumber; n--)
            {
                Remove(n);
            }
        }

        public void Clear()
        {
            foreach (var pair in pairs)
            {
                pair.Clear();
            }
            pairs.Clear();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void ClearEmpty()
        {
            // Walks backwards for the same reason, so a removal does not make the loop skip the
            // next pair.
            for (int i = pairs.Count; i > 0; i--)
            {
                if (pairs[i - 1].IsEmpty)
                    Remove(i);
            }
        }

        public void Invert()
        {
            // Gives the first pair the highest number and counts down, then sorts by number, which
            // reverses the list. Example: pairs 1, 2, 3 are renumbered 3, 2, 1, then sorted back
            // into ascending order. One Reset is raised instead of per-item moves.
            int invertedPairNumber = pairs.Count;
            foreach (var pair in pairs)
            {
                pair.Number = invertedPairNumber--;
            }
            pairs.Sort((p1, p2) => p1.Number.CompareTo(p2.Number));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #endregion

        #region INotifyCollectionChanged

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region IEnumerable<TeamPair>

        public IEnumerator<TeamPair> GetEnumerator()
        {
            return pairs.GetEnumerator();
        }

        private IEnumerator GetEnumeratorT()
        {
            return this.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorT();
        }

        #endregion
    }
}
