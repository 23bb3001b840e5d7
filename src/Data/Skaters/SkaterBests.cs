/*
 * Keeps one SkaterBest per distance, ordered by RaceDistance, and reconciles locally entered bests
 * with another set of bests. SsrcOverrideUpdate marks each local best by comparing it with a base
 * set. Merge then copies values from another set according to those marks. Reading the indexer
 * creates an empty entry for a missing distance, while Contains only checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vitesse.SsrcApiAsync;
using Vitesse.Competition;

namespace Vitesse.Data.Skaters
{
    class SkaterBests : IEnumerable<SkaterBest>
    {
        protected SortedDictionary<RaceDistance, SkaterBest> Bests { get; private set; }

        public SkaterBests(SkaterBests init = null)
        {
            Bests = new SortedDictionary<RaceDistance, SkaterBest>();

            // The given set is copied entry by entry into new SkaterBest objects, so edits here do
            // not reach it.
            if (init != null)
            {
                foreach (var b in init)
                {
                    Bests[b.Distance] = new SkaterBest(b);
                }
            }
        }

        public void Clear()
        {
            // Clears the values in place; the distances stay in the set.
            foreach (SkaterBest skaterBest in Bests.Values)
            {
                skaterBest.Clear();
            }
        }

        public SkaterBest this[RaceDistance d]
        {
            get
            {
                SkaterBest ret;

                // A miss adds an empty best for that distance, so reading a distance changes the
                // set. Use Contains to test without adding.
                if (!Bests.TryGetValue(d, out ret))
                {
                    ret = new SkaterBest(d);
                    Bests[d] = ret;
                }

                return ret;
            }
        }

        public SkaterBest this[ushort d]
        {
            get { return this[new RaceDistance(RaceDistance.DistanceCategory.Metric, d)]; }
        }

        public void Add(SkaterBest best)
        {
            // A new distance stores the given object itself. An existing distance keeps its object
            // and override and takes over the time, date, location and competition name.
            if (!Bests.ContainsKey(best.Distance))
            {
                Bests[best.Distance] = best;
            }
            else
            {
                Bests[best.Distance].Update(best);
            }
        }
        
        public bool Contains(RaceDistance distance)
        {
            return Bests.ContainsKey(distance);
        }

        public void SsrcOverrideUpdate(SkaterBests baseBests)
        {
            // Does nothing unless the connection reports itself connected.
            if( Connection.GetInstance().IsConnected)
            {
                foreach( SkaterBest b in Bests.Values)
                {
                    // Marks each local best. No entry in the base set gives Yes, and equal times
                    // give No. Differing times give Always when the base time is lower and Yes
                    // otherwise, though a best already marked Always keeps that mark. Example:
                    // base 40.00 with local 41.00 gives Always; base 42.00 with local 41.00 gives
                    // Yes.
                    if( baseBests.Contains(b.Distance))
                    {
                        SkaterBest baseBest = baseBests[b.Distance];
                        if (baseBest.Time != b.Time)
                        {
                            if (b.SsrcOverride != SsrcOverride.Always)
                            {
                                if (baseBest.Time < b.Time)
                                {
                                    b.SsrcOverride = SsrcOverride.Always;
                                }
                                else
                                {
                                    b.SsrcOverride = SsrcOverride.Yes;
                                }
                            }
                        }
                        else
                        {
                            b.SsrcOverride = SsrcOverride.No;
                        }
                    }
                    else
                    {
                        b.SsrcOverride = SsrcOverride.Yes;
                    }
                }
            }
        }
        public void Merge(SkaterBests other)
        {
            foreach(SkaterBest ob in other)
            {
                bool update = false;

                // The indexer creates an entry when this set lacks the distance, so every distance
                // in other ends up here.
                SkaterBest mb = this[ob.Distance];
                // An unset local time is always filled. Otherwise Always keeps the local value, No
                // takes the other value, and Yes takes it only when it is lower. For example,
                // local 41.00 marked Yes is replaced by other 40.50 but kept against 41.50.
                if( !mb.Time.IsSet )
                {
                    update = true;
                }
                else
                {
                    switch( mb.SsrcOverride)
                    {
                        case SsrcOverride.Always:
                            update = false;
                            break;
                        case SsrcOverride.No:
                            update = true;
                            break;
                        case SsrcOverride.Yes:
                            if( ob.Time < mb.Time)
                            {
                                update = true;
                            }
                            else
                            {
                                update = false;
                            }
                            break;
                    }
                }

                if( update)
                {
                    mb.Update(ob);
                    // After a copy the best matches its source, so it is marked No.
                    mb.SsrcOverride = SsrcOverride.No;
                }

            }
            // Distances absent from other are cleared only when marked No; bests marked Yes or
            // Always keep their values.
            foreach(SkaterBest mb in this)
            {
                if( ! other.Contains(mb.Distance))
                {
                    if( mb.SsrcOverride == SsrcOverride.No)
                    {
                        mb.Clear();
                    }
                }
            }
        }

        public IEnumerator<SkaterBest> GetEnumerator()
        {
            return Bests.Values.GetEnumerator();
        }

        private System.Collections.IEnumerator GetEnumeratorT()
        {
            return this.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorT();
        }
    }
}
