/*
 * Supplies the single HttpClient that every task-based request shares. It also defines the error
 * type those requests throw: an ApiErrorException carries an ApiError, whose type and text explain
 * the failure, while the exception message stays fixed.
 */
using System;
using System.Net.Http;

namespace Vitesse.SsrcApiAsync
{
    internal class ApiClient
    {
        private static ApiClient instance = null;

        public HttpClient HttpClient { get; private set; }

        private ApiClient()
        {
            // Created once and reused by every call through GetInstance.
            HttpClient = new HttpClient();
        }

        public static ApiClient GetInstance()
        {
            if (instance == null)
            {
                instance = new ApiClient();
            }
            return instance;
        }

    }

    internal class ApiErrorException : Exception
    {
        public ApiError Error { get; private set; }

        public ApiErrorException(ApiError error)
            : base("SSRC API Error")
        {
            Error = error;
        }

    }

    /// <summary>
    /// Repeats, in this namespace, the error categories of the callback-based API.
    /// </summary>
    public class ApiError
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

        public ErrorType Error
        {
            get;
            private set;
        }

        public string ErrorInfo
        {
            get;
            private set;
        }

        public ApiError(ErrorType error, string errorInfo = "")
        {
            Error = error;
            ErrorInfo = errorInfo;
        }
    }
}
