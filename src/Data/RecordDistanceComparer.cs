/*
 * Orders race distances for record lists. When both distances are metric, a fixed rank table puts
 * the listed standard distances first, in table order, and any other metric distance after them in
 * ascending length. Any pair that has a non-metric category falls back to RaceDistance's own
 * CompareTo. The untyped overload lets the same comparer serve APIs that take
 * System.Collections.IComparer.
 */
using System.Collections.Generic;

namespace Vitesse.Data
{
    class RecordDistanceComparer : IComparer<RaceDistance>, System.Collections.IComparer
    {
        /// <summary>
        /// Maps a length to a rank, and lower ranks sort first, so the sprint lengths come after
        /// the long ones: 100 has rank 7 and sorts after 10000, which has rank 6.
        /// </summary>
        static private Dictionary<uint, int> metricOrder = new Dictionary<uint, int>()
        {
            {500,  1},
            {1000, 2},
            {1500, 3},
            {3000, 4},
            {5000, 5},
            {10000,6},
            {100,  7},
            {200,  8},
            {300,  9},
            {400,  10},
            {700,  11}
        };

        public int Compare(RaceDistance a, RaceDistance b)
        {
            if(a.Category == RaceDistance.DistanceCategory.Metric
                && b.Category == RaceDistance.DistanceCategory.Metric)
            {
                // both metric

                if(metricOrder.ContainsKey((uint)a.Distance) && metricOrder.ContainsKey((uint)b.Distance))
                {
                    // both have a defined order
                    return metricOrder[(uint)a.Distance] - metricOrder[(uint)b.Distance];
                }
                else if(metricOrder.ContainsKey((uint)a.Distance))
                {
                    // only a is defined - sort before
                    return -1;
                }
                else if(metricOrder.ContainsKey((uint)b.Distance))
                {
                    // only b is defined - sort after
                    return 1;
                }
                else
                {
                    // neither is defined - sort by distance
                    return a.Distance - b.Distance;
                }
            }
            else
            {
                // Mixed or non-metric pairs use the type's own ordering, so the rank table never
                // applies to them.
                return a.CompareTo(b);
            }
        }

        public int Compare(object a, object b)
        {
            if(a is RaceDistance && b is RaceDistance)
            {
                return this.Compare((RaceDistance)a, (RaceDistance)b);
            }
            else
            {
                // Arguments that are not both RaceDistance compare as equal.
                return 0;
            }
        }
    }
}
