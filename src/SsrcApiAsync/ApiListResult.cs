/*
 * Holds a fetched list. ApiList wraps a List<T> together with an ApiListInfo and can be
 * enumerated. A list request's BuildResult returns it inside an ApiListResult.
 */
using System.Collections.Generic;

namespace Vitesse.SsrcApiAsync
{
    internal class ApiList<T> : System.Collections.IEnumerable, IEnumerable<T>
    {
        public ApiListInfo Info { get; private set; }
        private List<T> items;

        public ApiList()
        {
            items = new List<T>();
            // Starts at DateTime.MinValue and id 0.
            Info = new ApiListInfo();
        }

        public void Add(T item)
        {
            items.Add(item);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        private System.Collections.IEnumerator GetEnumeratorT()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator forwards to the generic one, so both walk the same items.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumeratorT();
        }
    }

    internal class ApiListResult<TItem> : ApiResult
    {
        public ApiList<TItem> List { get; private set; }

        public ApiListResult(ApiList<TItem> list)
        {
            List = list;
        }
    }
}
