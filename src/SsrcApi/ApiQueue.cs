/*
 * Throttles API requests so that at most five run at once. Add places a request in the pending
 * list. Schedule then moves requests into the in-progress list and executes them. Remove takes a
 * request out and, if it was running, frees a slot and schedules more. A queue built with a
 * completion callback stays paused until Start and pauses again each time it drains, calling the
 * callback. The callback-less default queue is always running. One lock guards both lists, and a
 * Disconnected event cancels every queued request.
 */
using System.Collections.Generic;
using System.Linq;

using Vitesse.SsrcApiAsync;

namespace Vitesse.SsrcApi
{
    class ApiQueue
    {
        /// <summary>
        /// Upper bound on requests executing at the same time, checked in Schedule.
        /// </summary>
        private const int maxInProgress = 5;

        private static ApiQueue defaultQueue = new ApiQueue();
        public static ApiQueue DefaultQueue { get { return defaultQueue; } }

        private List<ApiRequest> inProgress = new List<ApiRequest>();
        private List<ApiRequest> pending = new List<ApiRequest>();

        private object _lock = new object();

        public delegate void QueueCompletedHandler();
        private bool isRunning = false;

        private Connection Connection { get; set; }
        private QueueCompletedHandler QueueCompleteCallback { get; set; }

        public ApiQueue(QueueCompletedHandler queueCompleteCallback = null)
        {
            QueueCompleteCallback = queueCompleteCallback;
            // Without a callback there is nothing to report to, so the queue runs from the start
            // and OnCompleted never pauses it.
            if (queueCompleteCallback == null) isRunning = true;
            Connection = Connection.GetInstance();
            Connection.Disconnected += Connection_Disconnected;
        }

        public void Clear()
        {
            lock (_lock)
            {
                // Cancelling iterates over copies, so the loops are unaffected if a cancel changes
                // pending or inProgress.
                List<ApiRequest> pendingCopy = new List<ApiRequest>(pending);
                foreach (ApiRequest request in pendingCopy)
                    request.Cancel();
                pendingCopy.Clear();
                List<ApiRequest> inProgressCopy = new List<ApiRequest>(inProgress);
                foreach (ApiRequest request in inProgressCopy)
                    request.Cancel();
                inProgressCopy.Clear();
                if (isRunning) OnCompleted();
            }
        }

        public bool Add(ApiRequest request)
        {
            // Requests are refused with false while the connection is down.
            if (Connection.IsConnected)
            {
                bool added = true;
                // A request already in this queue returns true without being added again; one
                // whose Queue is already set to some queue returns false.
                if (!InQueue(request))
                    lock (_lock)
                        if (request.Queue == null)
                        {
                            request.Queue = this;
                            pending.Add(request);
                            // Schedule can start the request right away, on the calling thread and
                            // while the lock is held.
                            Schedule();
                        }
                        else
                            added = false;
                return added;
            }
            else
                return false;
        }

        public void Remove(ApiRequest request)
        {
            lock (_lock)
            {
                if (request.Queue == this)
                {
                    request.Queue = null;
                    // Dropping a pending request frees no slot, so only removing an in-progress
                    // request reschedules.
                    if (pending.Contains(request))
                        pending.Remove(request);
                    else if (inProgress.Contains(request))
                    {
                        inProgress.Remove(request);
                        Schedule();
                    }
                }
            }
        }

        private void Schedule()
        {
            lock (_lock)
            {
                if (isRunning)
                {
                    // Requests start in the order they were added; with five in progress, a sixth
                    // waits until Remove drops one of them.
                    while (inProgress.Count < maxInProgress && pending.Count > 0)
                    {
                        ApiRequest request = pending.First();
                        pending.Remove(request);
                        inProgress.Add(request);
                        request.Execute();
                    }

                    // Also reached when nothing was ever queued, so Start on an empty callback
                    // queue fires the callback at once.
                    if (inProgress.Count == 0) OnCompleted();
                }
            }
        }

        public void Start()
        {
            lock (_lock)
                if ((QueueCompleteCallback != null) && !isRunning)
                {
                    isRunning = true;
                    Schedule();
                }
        }

        private void OnCompleted()
        {
            // A callback queue pauses on completion, and Start must be called again before further
            // requests run.
            lock (_lock)
                if (QueueCompleteCallback != null)
                    isRunning = false;
            // isRunning is already false here, so the callback may call Start to resume the queue.
            if (QueueCompleteCallback != null)
                QueueCompleteCallback();
        }

        private bool InQueue(ApiRequest request)
        {
            lock (_lock)
                return pending.Contains(request) || inProgress.Contains(request);
        }

        private void Connection_Disconnected()
        {
            Clear();
        }

        public int InProgressCount { get { return inProgress.Count; } }
        public int PendingCount { get { return pending.Count; } }

        public bool IsEmpty
        {
            get
            {
                return pending.Count == 0 && inProgress.Count == 0;
            }
        }
    }
}
