/*
 * Runs one HTTP request, either on the caller's thread or on a pool thread. It fills response with
 * the body and status, even for error statuses, or stores the exception. When async, the caller
 * polls State until it is Complete and then reads response or exception.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace QuateVia.http
{
    /// <summary>
    /// An HTTP request; State turns Complete once its response (any status) or its exception is in.
    /// </summary>
    public class HTTPRequest
    {
        public readonly string method;
        public readonly string url;
        public readonly HTTPResponse response = new HTTPResponse();
        public Exception exception;

        /// <summary>
        /// State is written on the pool thread and read by the poller. The volatile write comes
        /// after the response or exception is set, so seeing Complete also means those fields can
        /// be seen.
        /// </summary>
        private volatile HTTPRequestState state;

        public HTTPRequest(string method, string url)
        {
            this.method = method;
            this.url = url;
        }

        public HTTPRequestState State
        {
            get { return state; }
        }

        /// <summary>
        /// Sends the request, on a pool thread when async.
        /// </summary>
        public void Send(float timeoutSeconds, bool async)
        {
            if (async)
            {
                ThreadPool.QueueUserWorkItem(delegate { Run(timeoutSeconds); });
            }
            else
            {
                Run(timeoutSeconds);
            }
        }

        private void Run(float timeoutSeconds)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method.ToUpperInvariant();
                // The timeout is turned into whole milliseconds: 2.5 seconds becomes 2500.
                request.Timeout = (int)(timeoutSeconds * 1000);
                HttpWebResponse webResponse;
                try
                {
                    webResponse = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e) when (e.Response != null)
                {
                    webResponse = (HttpWebResponse)e.Response;
                }
                using (webResponse)
                using (MemoryStream body = new MemoryStream())
                {
                    webResponse.GetResponseStream().CopyTo(body);
                    response.bytes = body.ToArray();
                    response.status = (int)webResponse.StatusCode;
                }
            }
            catch (Exception e)
            {
                // On failure, status stays 0 and bytes stays null.
                exception = e;
            }
            // This is reached on success and on failure, so every run ends Complete.
            state = HTTPRequestState.Complete;
        }
    }
}
