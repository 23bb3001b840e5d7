/*
 * Base for collections that are filled from the SSRC API through a request queue with a completion
 * callback. SsrcUpdate gets a request from the subclass and queues it. SsrcUpdateCompleted takes
 * the result and merges the list into the collection, on the stored dispatcher if one was given.
 * It then clears the pending request and reports the outcome through the stored callback. The
 * request, dispatcher and callback fields carry state across that round trip, and only one request
 * can be pending at a time. Subclasses supply storage through Add, Remove and GetEnumerator.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Threading;
using Vitesse.SsrcApi;

namespace Vitesse.Data
{
    abstract class SsrcList<TItem> : IEnumerable<TItem>, INotifyCollectionChanged
    {
        /// <summary>
        /// List metadata: FromApiList raises it with MaxOf, and ToApiList copies LastUpdated and
        /// LastId back out.
        /// </summary>
        public ApiListInfo Info { get; private set; }

        /// <summary>
        /// Non-null while a request is outstanding; it is the guard that keeps a second update from
        /// starting.
        /// </summary>
        private ApiListRequest ssrcRequest;
        private delegate void StatusExecutedDelegate();
        private Dispatcher dispatcher;

        public delegate void SsrcUpdateCompletedHandler(ApiError error);
        private SsrcUpdateCompletedHandler completedCallback;

        public SsrcList()
        {
            Info = new ApiListInfo();
        }

        public abstract void Add(TItem item, bool notify = true);
        public abstract void Remove(TItem item);

        public virtual void Clear()
        {
            Info.Clear();
        }

        public virtual void SsrcUpdate(Dispatcher dispatcher = null, SsrcUpdateCompletedHandler completedCallback = null, ApiQueue queue = null)
        {
            // While a request is pending, a new call does nothing at all: its dispatcher and
            // callback are dropped and never invoked.
            if (ssrcRequest == null)
            {
                this.completedCallback = completedCallback;
                this.dispatcher = dispatcher;

                ssrcRequest = SsrcUpdateRequestAlloc();

                if (queue == null)
                {
                    queue = ApiQueue.DefaultQueue;
                }

                // When the queue refuses the request, the callback gets an error and ssrcRequest
                // is cleared, so a later update can run.
                if (queue.Add(ssrcRequest) == false)
                {
                    ssrcRequest = null;
                    // The refused request is cleared before the callback runs, so the callback may
                    // start a new update.
                    OnCompleted(new ApiError(ApiError.ErrorType.General, "API queue add failed"));
                }
            }
        }

        protected abstract ApiListRequest SsrcUpdateRequestAlloc();

        protected virtual void SsrcUpdateCompleted(ApiResult result)
        {
            ApiError error = result.Error;

            if (result.Success)
            {
                var listResult = result as ApiListResult<TItem>;
                if (listResult != null)
                {
                    // With a dispatcher, the merge is queued at Background priority, so
                    // OnCompleted below can run before the items are actually added.
                    if (dispatcher != null)
                    {
                        dispatcher.BeginInvoke(DispatcherPriority.Background, (FromApiListDelegate)FromApiList, listResult.List);
                    }
                    else
                    {
                        FromApiList(listResult.List);
                    }
                }
                else
                {
                    // A successful result of any other type is reported to the callback as a parse
                    // error, and nothing is merged.
                    error = new ApiError(ApiError.ErrorType.Parse, "Unexpected list result type");
                }
            }

            // The pending request is cleared before the callback is reported, so a later
            // SsrcUpdate is accepted.
            ssrcRequest = null;
            dispatcher = null;
            OnCompleted(error);
            completedCallback = null;
        }

        private delegate void FromApiListDelegate(ApiList<TItem> result);

        /// <summary>
        /// Reports to the callback stored by the current SsrcUpdate, if one was given.
        /// </summary>
        private void OnCompleted(ApiError error)
        {
            if (completedCallback != null)
            {
                completedCallback(error);
            }
        }

        public abstract IEnumerator<TItem> GetEnumerator();

        /// <summary>
        /// Adds every item with notify false and then raises one Reset, so listeners reread the
        /// whole list once instead of getting per-item events. Existing items are not removed
        /// first.
        /// </summary>
        public virtual void FromApiList(ApiList<TItem> list)
        {
            Info.MaxOf(list.Info);

            foreach (var item in list)
            {
                Add(item, notify: false);
            }

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Builds an API list that carries LastUpdated, LastId and every item in this collection's
        /// enumeration order.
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

        /// <summary>
        /// The untyped enumerator forwards to the subclass's typed one.
        /// </summary>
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
