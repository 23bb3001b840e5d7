/*
 * Keeps a growable list of items together with an ApiListInfo that holds a last-updated time and a
 * last id. ApiListRequest can take that info and send both values to the server, and MaxOf raises
 * one info to the larger values of another.
 */
using System;
using System.Collections.Generic;

namespace Vitesse.SsrcApi
{
    class ApiList<T>: IEnumerable<T>
    {
        /// <summary>
        /// Starts in the cleared state, with DateTime.MinValue and id 0.
        /// </summary>
        public ApiListInfo Info { get; private set; }
        private List<T> items;
        
        public ApiList()
        {
            items = new List<T>();
            Info = new ApiListInfo();
        }

        public void Add(T item) { items.Add(item); }

        public int Count { get { return items.Count; } }

        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
        private System.Collections.IEnumerator GetEnumeratorT() { return GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumeratorT(); }
    }

    class ApiListInfo
    {
        public DateTime LastUpdated { get; set; }
        public uint LastId { get; set; }

        public ApiListInfo(DateTime? lastUpdated = null, uint lastId = 0)
        {
            // A null time becomes DateTime.MinValue, which ApiListRequest treats as sending no
            // lastupdated filter.
            LastUpdated = lastUpdated.HasValue ? lastUpdated.Value : DateTime.MinValue;
            LastId = lastId;
        }

        /// <summary>
        /// Each field is raised on its own, so the result can mix the time of one info with the id
        /// of the other; e.g. (10:00, 7) merged with (09:00, 12) gives (10:00, 12).
        /// </summary>
        public void MaxOf(ApiListInfo other)
        {
            if (LastUpdated.CompareTo(other.LastUpdated) < 0) LastUpdated = other.LastUpdated;
            if (LastId < other.LastId) LastId = other.LastId;
        }

        public void Clear()
        {
            LastUpdated = DateTime.MinValue;
            LastId = 0;
        }
    }
}
