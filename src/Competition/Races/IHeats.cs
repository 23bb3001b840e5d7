/*
 * Contract for an observable, enumerable set of heats that can be emptied.
 */
using System.Collections.Specialized;
using System.Collections.Generic;

namespace Vitesse.Competition.Races
{
    interface IHeats<T> : INotifyCollectionChanged, IEnumerable<T>
    {
        void Clear();
    }
}
