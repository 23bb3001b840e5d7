/*
 * Supplies the CollectionChanged event and enumeration in ascending id order for Races.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Vitesse.Competition.Races
{
    partial class Races
    {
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
        #region IEnumerable<Race>

        /// <summary>
        /// Enumerates the dictionary values, so races come out in ascending id order.
        /// </summary>
        public IEnumerator<Race> GetEnumerator()
        {
            return races.Values.GetEnumerator();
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

        /// <summary>
        /// Counts the races enumerated before t; for an absent race this equals Count. Example:
        /// with ids 2, 4 and 9, the race with id 9 gives 2.
        /// </summary>
        private int IndexOf(Race t)
        {
            return this.TakeWhile(x => { return x != t; }).Count();
        }
    }
}
