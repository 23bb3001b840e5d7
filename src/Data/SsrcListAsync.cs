/*
 * Async base for collections filled from the SSRC API. SsrcUpdate gets a request from the
 * subclass, awaits its Execute, and merges a list result into the collection. The pending-request
 * field blocks overlapping updates. It is cleared in finally, even when Execute throws, so a later
 * update can run. There is no dispatcher or callback: any exception from Execute reaches the
 * awaiting caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Vitesse.SsrcApiAsync;

namespace Vitesse.Data
{
    abstract class SsrcListAsync<TItem> : IEnumerable<TItem>, INotifyCollectionChanged
    {
        public ApiListInfo Info { get; private set; }

        /// <summary>
        /// Non-null while an update is awaiting its request.
        /// </summary>
        private ApiListRequest ssrcRequest;

        public SsrcListAsync()
        {
            Info = new ApiListInfo();
        }

        public abstract void Add(TItem item, bool notify = true);
        public abstract void Remove(TItem item);

        public abstract int Count { get; }

        public virtual void Clear()
        {
            Info.Clear();
        }

        protected virtual void SsrcUpdateCompleted(ApiResult result)
        {
            // A result that is not a list of TItem is ignored, with no error raised.
            var listResult = result as ApiListResult<TItem>;
            if (listResult != null)
            {
                FromApiList(listResult.List);
            }
        }

        /// <summary>
        /// Calls that overlap are skipped while a request is pending.
        /// </summary>
        public virtual async Task SsrcUpdate()
        {
            if (ssrcRequest == null)
            {
                // Set before the first await, so a call that overlaps finds it non-null and
                // returns at once.
                ssrcRequest = SsrcUpdateRequestAlloc();
                try
                {
                    SsrcUpdateCompleted(await ssrcRequest.Execute());
                }
                finally
                {
                    // Cleared after the merge, or after an exception from Execute or the merge.
                    ssrcRequest = null;
                }
            }
        }

        protected abstract ApiListRequest SsrcUpdateRequestAlloc();

        public abstract IEnumerator<TItem> GetEnumerator();

        /// <summary>
        /// Adds items without per-item notification and then raises a single Reset. Existing items
        /// are kept, so repeated updates accumulate unless Clear is called.
        /// </summary>
        public virtual void FromApiList(ApiList<TItem> list)
        {
            Info.MaxOf(list.Info);

            foreach (var item in list)
            {
                this.Add(item, notify: false);
            }
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Builds a snapshot with LastUpdated, LastId and all items in enumeration order.
        /// </summary>
        public virtual ApiList<TItem> ToApiList()
        {
            var list = new ApiList<TItem>();
            list.Info.LastUpdated = this.Info.LastUpdated;
            list.Info.LastId = this.Info.LastId;

            foreach (var skater in this)
            {
                list.Add(skater);
            }

            return list;
        }

        private IEnumerator GetEnumeratorT()
        {
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumeratorT();
        }

        // INotifyCollectionChanged to respond to API list changes

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Raises CollectionChanged only when a handler is attached.
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, e);
            }
        }
    }
}
