/*
 * Sends one HTTP GET to the service with the begin/end asynchronous pattern and passes the outcome
 * to a completion delegate as an ApiResult. Execute builds the URL and starts the call.
 * WebResponseCallback opens the response stream. ReadCallback reads the stream in BufferSize
 * chunks into RequestData until it ends. OnApiRequestCompleted then marks the request done, asks
 * its ApiQueue to remove it and calls the handler. The executed, cancelled and completed flags,
 * guarded by _lock, let Execute run only once and let Cancel report only once.
 */
using System;
using System.Net;
using System.Text;
using System.IO;

using Vitesse.Data.Records;
using Vitesse.Lib;

namespace Vitesse.SsrcApi
{
    internal abstract class ApiRequest
    {
        public delegate void ApiRequestCompletedHandler(ApiResult result);

        /// <summary>
        /// ToString of each member becomes the first URL path segment, so json yields "json/...".
        /// </summary>
        public enum ApiType
        {
            json,
            xml
        }

        // The service's base URL comes from the settings, so runs here can point it at this machine.
        private static string baseUrl { get { return Properties.Settings.Default.SsrcApiBaseUrl; } }
        public const ApiType ApiDefault = ApiType.json;

        public ApiType Api { get; private set; }
        public string ApiCall { get; private set; }
        /// <summary>
        /// Query string without the leading question mark. Subclasses may overwrite it after the
        /// base constructor, because it is only read when Execute runs.
        /// </summary>
        public string Parameters { get; set; }

        /// <summary>
        /// The queue holding this request, read and written only under _lock through the Queue
        /// property.
        /// </summary>
        private ApiQueue queue;
        /// <summary>
        /// executed blocks a second Execute. completed and cancelled stop a later Cancel, Queue
        /// change or end of stream from reporting a success again.
        /// </summary>
        private bool cancelled;
        private bool executed;
        private bool completed;

        private WebRequest Request { get; set; }
        private int BufferSize { get; set; }
        /// <summary>
        /// Reused for every chunk, and its length must equal BufferSize because each BeginRead asks
        /// for BufferSize bytes.
        /// </summary>
        private byte[] BufferRead { get; set; }
        private WebResponse Response { get; set; }
        private Stream ResponseStream { get; set; }
        /// <summary>
        /// Collects the decoded response text across ReadCallback calls.
        /// </summary>
        private StringBuilder RequestData { get; set; }
        private ApiRequestCompletedHandler CompletionHandler { get; set; }

        public ApiRequest(string apiCall, ApiRequestCompletedHandler completionHandler,
            string parameters = "", int bufferSize = 2000, ApiType api = ApiDefault)
        {
            Api = api;
            // Prefixes the API type, e.g. json with "status.php" gives "json/status.php", which
            // Execute appends to the base URL.
            ApiCall = api.ToString() + "/" + apiCall;
            Parameters = parameters;
            BufferSize = bufferSize;
            CompletionHandler = completionHandler;
            BufferRead = new byte[BufferSize];
            RequestData = new StringBuilder(string.Empty);
        }

        public ApiQueue Queue
        {
            get
            {
                ApiQueue result;
                lock(_lock)
                {
                    result = queue;
                }
                return result;
            }
            // Setting null while a queue was set and the request is still pending cancels it, so a
            // request taken off its queue still reports a Cancelled result. Cancel takes _lock
            // again, which Monitor allows on the same thread.
            set
            {
                lock (_lock)
                {
                    ApiQueue old = queue;
                    queue = value;
                    if (queue == null && old != null && !cancelled && !completed)
                    {
                        Cancel();
                    }
                }
            }
        }

        private Object _lock = new Object();

        // Event fired when request is executed
        public delegate void ExecutedHandler(ApiRequest request);
        public event ExecutedHandler Executed;
        private void OnExecuted()
        {
            if (Executed != null)
            { Executed(this); }
        }

        public virtual void Execute()
        {
            bool execute;
            lock (_lock)
            {
                // The flag is tested and set under the lock, but the network work runs outside it.
                // A second call, or a call after Cancel (which also sets executed), reports a
                // Duplicate error through the completion path instead.
                if (!executed)
                {
                    executed = true;
                    execute = true;
                }
                else
                {
                    execute = false;
                }
            }
            if (execute)
            {
                // An empty Parameters adds no question mark, e.g. "country=NED" gives the base URL
                // followed by "json/country_records.php?country=NED".
                Uri uri = new Uri(baseUrl + ApiCall + (!Parameters.Equals("") ?  "?" + Parameters : ""));
                Request = WebRequest.Create(uri);
                // Fired before BeginGetResponse, so listeners see the request before any callback
                // can complete it.
                OnExecuted();
                // The request itself is passed as the async state, which is how the static
                // callbacks find their instance.
                Request.BeginGetResponse(new AsyncCallback(WebResponseCallback), this);
            }
            else
            {
                OnApiRequestCompleted(new ApiResult(ApiError.ErrorType.Duplicate, "request already executed"));
            }
        }

        private static void WebResponseCallback(IAsyncResult ar)
        {
            ApiRequest obj = (ApiRequest)ar.AsyncState;
            try
            {
                obj.Response = obj.Request.EndGetResponse(ar);
                obj.ResponseStream = obj.Response.GetResponseStream();
                // Starts the read loop, and each finished read schedules the next one from
                // ReadCallback.
                obj.ResponseStream.BeginRead(obj.BufferRead, 0, obj.BufferSize, new AsyncCallback(ReadCallback), obj);
            }
            catch (WebException e)
            {
                // Only a WebException is caught here, and it becomes a Retreive error carrying the
                // exception message.
                obj.OnApiRequestCompleted(new ApiResult(e));
            }
        }

        private static void ReadCallback(IAsyncResult ar)
        {
            ApiRequest obj = (ApiRequest)ar.AsyncState;
            try
            {
                // A read of zero bytes marks the end of the stream.
                int bytesRead = obj.ResponseStream.EndRead(ar);
                if (bytesRead > 0)
                {
                    // Each chunk is decoded as UTF-8 and appended, e.g. a 4500-byte body with the
                    // default 2000-byte buffer takes at least three reads, none over 2000 bytes.
                    obj.RequestData.Append(Encoding.UTF8.GetString
                        (obj.BufferRead, 0, bytesRead));
                    obj.ResponseStream.BeginRead(obj.BufferRead, 0, obj.BufferSize, 
                        new AsyncCallback(ReadCallback), obj);
                }
                else
                {
                    // Skips the success report when Cancel already completed the request, so a
                    // cancelled call whose download continues does not also report success.
                    if (!obj.completed && !obj.cancelled && obj.RequestData.Length > 0)
                    {
                        obj.OnApiRequestCompleted(new ApiResult(obj.RequestData.ToString()));
                    }
                    obj.ResponseStream.Close();
                    obj.Response.Close();
                }
            }
            catch (Exception e)
            {
                // Any exception in the read step becomes a Retreive error with its message.
                obj.OnApiRequestCompleted(new ApiResult(ApiError.ErrorType.Retreive, e.Message));
            }
        }

        /// <summary>
        /// Common exit for every outcome. Subclasses override it to turn the raw text into typed
        /// results and then call this version, which marks completion, asks the queue to remove the
        /// request and invokes the handler.
        /// </summary>
        protected virtual void OnApiRequestCompleted(ApiResult result)
        {
            // Set before the handler runs, so Cancel and the Queue setter already treat the
            // request as finished.
            completed = true;

            if (Queue != null)
            {
                Queue.Remove(this);
            }

            CompletionHandler(result);
        }

        public void Cancel()
        {
            bool doCancel = false;
            lock (_lock)
            {
                // Checked and set under the lock so that racing Cancel calls report only one
                // Cancelled result. Setting executed stops a later Execute from starting the call,
                // and the report itself runs outside the lock.
                if (!cancelled && !completed)
                {
                    cancelled = true;
                    executed = true;
                    doCancel = true;
                }
            }
            if (doCancel)
            {
                OnApiRequestCompleted(new ApiResult(ApiError.ErrorType.Cancelled, "Request cancelled"));
            }
        }
    }

    /// <summary>
    /// Outcome given to the completion handler: either Success with Data holding the body, or
    /// Success false with an Error. Typed subclasses use the parameterless constructor, so they
    /// count as successful and leave Data null.
    /// </summary>
    internal class ApiResult
    {
        public bool Success { get; private set; }
        public string Data { get; private set; }
        public ApiError Error { get; private set; }

        public ApiResult()
        {
            this.Success = true;
            this.Error = null;
        }

        public ApiResult(string data)
            :this()
        {
            this.Data = data;
        }

        public ApiResult(ApiError.ErrorType error, string errorInfo = "")
        {
            this.Success = false;
            this.Error = new ApiError(error, errorInfo);
        }

        /// <summary>
        /// Network failures map to Retreive with the exception message.
        /// </summary>
        public ApiResult(WebException e)
            : this(ApiError.ErrorType.Retreive, e.Message)
        { }
    }

    /// <summary>
    /// Holds an error category and free-text detail.
    /// </summary>
    internal class ApiError
    {
        public enum ErrorType
        {
            None,
            General,
            Cancelled,
            Duplicate,
            Retreive,
            Parse
        };

        public ErrorType Error { get; private set; }
        public string ErrorInfo { get; private set; }

        public ApiError(ErrorType error, string errorInfo = "")
        {
            Error = error;
            ErrorInfo = errorInfo;
        }
    }
}
