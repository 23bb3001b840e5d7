/*
 * Keeps a ticked or unticked state for eleven metric distances so a window can choose which to
 * include. The constructor ticks the distances it is given. Each mNNN property reads and writes
 * one entry and raises its own change notification. Selected returns the ticked distances. All
 * entries start unticked, so with no selection passed in, Selected is empty until the user ticks
 * something.
 */
using System.Collections.Generic;
using System.Linq;

using Vitesse.Data;

namespace Vitesse.UI.Controllers
{
    class SeedTimesDistanceSelectorController : UIController<SeedTimesDistanceSelector>
    {
        /// <summary>
        /// Every property below indexes this table, so each distance with a property must stay a
        /// key here or its getter throws KeyNotFoundException.
        /// </summary>
        Dictionary<RaceDistance, bool> distances = new Dictionary<RaceDistance, bool>()
        {
            {RaceDistance.Metric500, false },
            {RaceDistance.Metric1000, false },
            {RaceDistance.Metric1500, false },
            {RaceDistance.Metric3000, false },
            {RaceDistance.Metric5000, false },
            {RaceDistance.Metric10000, false },
            {RaceDistance.Metric100, false },
            {RaceDistance.Metric200, false },
            {RaceDistance.Metric300, false },
            {RaceDistance.Metric400, false },
            {RaceDistance.Metric700, false }
        };

        public SeedTimesDistanceSelectorController(
                    SeedTimesDistanceSelector window,
                    IEnumerable<RaceDistance> selected = null) : base(window)
        {
            if (selected != null)
            {
                foreach (var distance in selected)
                {
                    // The indexer adds a distance missing from the table, so such a distance is
                    // ticked and returned by Selected although no property shows it.
                    distances[distance] = true;
                }
            }
        }

        /// <summary>
        /// Ticked distances only; for example, ticking just m1500 and m100 yields a two-item list
        /// holding Metric1500 and Metric100.
        /// </summary>
        public List<RaceDistance> Selected
        {
            get {
                // A new list is built on every read, so callers cannot change the selection
                // through it.
                return distances.Where(d => d.Value == true).Select(d => d.Key).ToList();
            }
        }

        public bool m500 {
            // The string passed to OnPropertyChanged must match the property name for bindings to
            // refresh; every setter raises it even when the value is unchanged.
            get { return distances[RaceDistance.Metric500]; }
            set
            {
                distances[RaceDistance.Metric500] = value;
                OnPropertyChanged("m500");
            }
        }

        public bool m1000
        {
            get { return distances[RaceDistance.Metric1000]; }
            set
            {
                distances[RaceDistance.Metric1000] = value;
                OnPropertyChanged("m1000");
            }
        }

        public bool m1500
        {
            get { return distances[RaceDistance.Metric1500]; }
            set
            {
                distances[RaceDistance.Metric1500] = value;
                OnPropertyChanged("m1500");
            }
        }

        public bool m3000
        {
            get { return distances[RaceDistance.Metric3000]; }
            set
            {
                distances[RaceDistance.Metric3000] = value;
                OnPropertyChanged("m3000");
            }
        }

        public bool m5000
        {
            get { return distances[RaceDistance.Metric5000]; }
            set
            {
                distances[RaceDistance.Metric5000] = value;
                OnPropertyChanged("m5000");
            }
        }

        public bool m10000
        {
            get { return distances[RaceDistance.Metric10000]; }
            set
            {
                distances[RaceDistance.Metric10000] = value;
                OnPropertyChanged("m10000");
            }
        }

        public bool m100
        {
            get { return distances[RaceDistance.Metric100]; }
            set
            {
                distances[RaceDistance.Metric100] = value;
                OnPropertyChanged("m100");
            }
        }

        public bool m200
        {
            get { return distances[RaceDistance.Metric200]; }
            set
            {
                distances[RaceDistance.Metric200] = value;
                OnPropertyChanged("m200");
            }
        }

        public bool m300
        {
            get { return distances[RaceDistance.Metric300]; }
            set
            {
                distances[RaceDistance.Metric300] = value;
                OnPropertyChanged("m300");
            }
        }

        public bool m400
        {
            get { return distances[RaceDistance.Metric400]; }
            set
            {
                distances[RaceDistance.Metric400] = value;
                OnPropertyChanged("m400");
            }
        }

        public bool m700
        {
            get { return distances[RaceDistance.Metric700]; }
            set
            {
                distances[RaceDistance.Metric700] = value;
                OnPropertyChanged("m700");
            }
        }

    }
}
