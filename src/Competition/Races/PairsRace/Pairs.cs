/*
 * Keeps the ordered list of pairs for a pairs race. Pair numbers are 1-based and always equal list
 * index + 1, because every insert or removal renumbers the pairs after it. A quad is two
 * neighbouring pairs flagged QuadPair1 then QuadPair2. Insert and Remove break up any quad the
 * change would split, and ToggleQuads builds or dissolves quads over a range. Each change raises
 * CollectionChanged: Add and Remove carry the pair and its index, while Clear and Invert raise
 * Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Vitesse.Competition.Skaters;

namespace Vitesse.Competition.Races.PairsRace
{
    class Pairs : IHeats<Pair>, INotifyCollectionChanged, IEnumerable<Pair>    {
        List<Pair> pairs;

        public PairsRace Race { get; private set; }

        public Pairs(PairsRace race)
        {
            Race = race;
            pairs = new List<Pair>();
        }

        // IHeats implementation
        public int Count { get => pairs.Count; }

        /// <summary>
        /// Takes a 1-based pair number. A number of zero or less, or past the last pair, returns
        /// null instead of throwing.
        /// </summary>
        public Pair this[int pairNumber]
        {
            get
            {
                if (pairNumber > 0 && pairNumber <= pairs.Count)
                    return pairs[pairNumber - 1];
                return null;
            }
        }
        /// <summary>
        /// Adds delta to the Number of every pair from list index pairNumber-1 to the end. Insert
        /// calls it before putting the new pair in the list, so pairs from pairNumber onward move
        /// up by one. Remove calls it after RemoveAt, so the pairs that followed the removed one
        /// move down by one.
        /// </summary>
        private void Renumber(int pairNumber, int delta)
        {
            for (int i = pairNumber -1; i < pairs.Count; i++)
            {
                pairs[i].Number += delta;
            }
        }
        public Pair Add(RaceParticipant innerSkater = null, RaceParticipant outerSkater = null)
        {
            // The new pair is numbered Count + 1 because it goes at the end. With 3 pairs it
            // becomes pair 4.
            var pair = new Pair(Race, pairs.Count + 1);
            pair.InnerRacer.Skater = innerSkater;
            pair.OuterRacer.Skater = outerSkater;
            pairs.Add(pair);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, pair));
            return pair;
        }
        public Pair Insert(int pairNumber, RaceParticipant innerSkater = null, RaceParticipant outerSkater = null)
        {
            // An empty list, or a number past the end, appends instead. With 3 pairs, Insert(4)
            // appends pair 4, while Insert(3) puts the new pair at index 2 and the old pair 3
            // becomes pair 4. A number below 1 is clamped so the new pair goes at the front.
            if (pairs.Count == 0 || pairNumber > pairs.Count)
                return Add(innerSkater, outerSkater);
            if (pairNumber < 1)
                pairNumber = 1;

            // Break up quad with preceding pair
            if (pairNumber > 1)
            {
                int i = pairNumber - 1;
                if (pairs[i].Quad == Pair.QuadFlag.QuadPair2)
                {
                    pairs[i].Quad = Pair.QuadFlag.None;
                    pairs[i - 1].Quad = Pair.QuadFlag.None;
                }
            }
            // Renumber pairs starting at pairNumber
            Renumber(pairNumber, 1);

            // Insert new pair
            var pair = new Pair(Race, pairNumber);
            pair.InnerRacer.Skater = innerSkater;
            pair.OuterRacer.Skater = outerSkater;
            // The existing pairs were already shifted up by one, so inserting at index
            // pairNumber-1 keeps the numbers contiguous.
            pairs.Insert(pairNumber - 1, pair);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, pair, pairNumber-1));
            return pair;
        }
        public void Remove(int pairNumber)
        {
            if (pairNumber >= 1 && pairNumber <= pairs.Count)
            {
                // Deal with quads
                int indx = pairNumber - 1;
                var pair = pairs[indx];
                // Removing one half of a quad clears the flag on its partner, so no lone QuadPair1
                // or QuadPair2 is left behind.
                if (pair.Quad == Pair.QuadFlag.QuadPair1)
                    pairs[indx+1].Quad = Pair.QuadFlag.None;
                else if (pair.Quad == Pair.QuadFlag.QuadPair2)
                    pairs[indx - 1].Quad = Pair.QuadFlag.None;

                // Results and skater links on both racers are cleared before the pair leaves the
                // list.
                pair.InnerRacer.ClearResults();
                pair.InnerRacer.Skater = null;
                pair.OuterRacer.ClearResults();
                pair.OuterRacer.Skater = null;

                pairs.RemoveAt(indx);
                Renumber(pairNumber, -1);

                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, pair, indx));
            }
        }
        /// <summary>
        /// Clamps the bounds to the existing pairs, then removes from the highest number down. Each
        /// Remove renumbers only the pairs after it, so the lower numbers still to be removed stay
        /// valid.
        /// </summary>
        public void RemoveRange(int firstPairNumber, int lastPairNumber)
        {
            if (firstPairNumber < 1)
                firstPairNumber = 1;
            if (lastPairNumber > pairs.Count)
                lastPairNumber = pairs.Count;
            for (int pairNumber = lastPairNumber; pairNumber >= firstPairNumber; pairNumber--)
                Remove(pairNumber);
        }
        /// <summary>
        ///  toggle quad status for pair in range first->last. if the first pair in the range has quads set this
        ///  toggles all the quads in the range off. otherwise it sets quads for all pairs in the range
        /// </summary>
        /// <param name="first"></param>
        /// <param name="last"></param>
        public void ToggleQuads(int first, int last)
        {
            // A quad needs at least two pairs. With fewer, the call does nothing.
            if (pairs.Count < 2)
                return;

            // A reversed range is swapped, so ToggleQuads(5, 2) behaves like ToggleQuads(2, 5).
            if (first > last)
            {
                int tmp = first;
                first = last;
                last = tmp;
            }
            if (first < 1)
                first = 1;
            if (last > pairs.Count)
                last = pairs.Count;

            // n is the clamped range length, rounded down to an even number. For example, first 2
            // and last 6 give n = 4, so pairs 2 to 5 become two quads and pair 6 stays out. A
            // one-pair range gives n = 0 and changes nothing.
            int n = last - first + 1;
            if (n % 2 != 0)
                n--;
            if (n > 0)
            {
                // Switches from pair numbers to 0-based list indices.
                first--;
                last--;
                // Only the first pair's flag decides whether the range is set or cleared.
                if (pairs[first].Quad == Pair.QuadFlag.None)
                {
                    // Narrows last to cover exactly n pairs, so the loop steps two at a time over
                    // complete quads.
                    last = first + n - 1;
                    for (int indx = first; indx < last; indx += 2)
                    {
                        pairs[indx].Quad = Pair.QuadFlag.QuadPair1;
                        pairs[indx + 1].Quad = Pair.QuadFlag.QuadPair2;
                    }
                    // If the next pair after the range is QuadPair2, its former partner was just
                    // overwritten, so that flag is cleared.
                    if (last < pairs.Count - 1)
                    {
                        // we may have left an unmatched quad dangling
                        if (pairs[last + 1].Quad == Pair.QuadFlag.QuadPair2)
                            pairs[last + 1].Quad = Pair.QuadFlag.None;
                    }
                }
                else
                {
                    // Clears every pair in the clamped range, including an odd last one. It then
                    // clears any partner just outside either end, so no quad is left half-linked.
                    for (int indx = first; indx <= last; indx++)
                        pairs[indx].Quad = Pair.QuadFlag.None;
                    if (first > 0 && pairs[first - 1].Quad == Pair.QuadFlag.QuadPair1)
                        pairs[first - 1].Quad = Pair.QuadFlag.None;
                    if (last < pairs.Count - 1 && pairs[last + 1].Quad == Pair.QuadFlag.QuadPair2)
                        pairs[last + 1].Quad = Pair.QuadFlag.None;
                }
            }
        }

        // IHeats implementation
        public IEnumerable<Heat> Heats { get => pairs; }

        /// <summary>
        /// Each pair's Clear runs before the list is emptied, and one Reset is raised at the end.
        /// </summary>
        public void Clear()
        {
            foreach (var pair in pairs)
                pair.Clear();
            pairs.Clear();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        // Used after autodrawing to remove any pairs that might have been pre-created
        public void ClearEmpty()
        {
            // Walks backwards, so renumbering after each removal never shifts a pair that has not
            // been checked yet.
            for (int pairNum = pairs.Count; pairNum > 0; pairNum--)
                if (pairs[pairNum -1].IsEmpty)
                    Remove(pairNum);
        }

        /// <summary>
        /// Reverses the running order. In current list order, pairs get numbers from Count down to
        /// 1, so pairs 1, 2, 3 become 3, 2, 1. The quad halves are swapped so that QuadPair1 still
        /// comes first after the reversal. The sort by number then reorders the list.
        /// </summary>
        public void Invert()
        {
            int i = pairs.Count;
            foreach (var pair in pairs)
            {
                pair.Number = i--;
                if (pair.Quad == Pair.QuadFlag.QuadPair1)
                    pair.Quad = Pair.QuadFlag.QuadPair2;
                else if (pair.Quad == Pair.QuadFlag.QuadPair2)
                    pair.Quad = Pair.QuadFlag.QuadPair1;
            }
            pairs.Sort((Pair p1, Pair p2) => p1.Number.CompareTo(p2.Number));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #region INotifyCollectionChanged

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        #endregion

        #region IEnumerable

        public IEnumerator<Pair> GetEnumerator()
        {
            return pairs.GetEnumerator();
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
    }
}
