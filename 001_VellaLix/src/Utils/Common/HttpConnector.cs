/*
 * Runs HTTP requests on thread-pool threads. The public entry points all go through execute, which
 * builds an HttpWebRequest, records it in mPending and queues send. send writes the body, reads
 * the reply through read, and returns null when no HTTP reply came back. The caller's action runs
 * on the pool thread, and only while the request is still in mPending. shutdown aborts and empties
 * that set, so aborted requests never reach their action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using log4net;
using VellaLix.Utils.http;

namespace VellaLix.Utils.Common
{
    /// <summary>
    /// Sends HTTP requests with the framework's HttpWebRequest on pool threads and hands the
    /// answer to the caller's action on that thread. A request that gets no HTTP answer calls the
    /// action with null. shutdown aborts what is in flight and drops its answers; later requests
    /// work again.
    /// </summary>
    public static class HttpConnector
    {
        private static ILog log = LogManager.GetLogger(typeof(HttpConnector).Name);
        /// <summary>
        /// Null means requests keep HttpWebRequest's default proxy setting. It is read in each
        /// execute call, so SetProxy affects only requests created afterwards.
        /// </summary>
        private static WebProxy mProxy;
        /// <summary>
        /// Requests created but not yet handed to their action. execute, the pool threads and
        /// shutdown all touch the set, so each locks on the set itself.
        /// </summary>
        private static readonly HashSet<HttpWebRequest> mPending = new HashSet<HttpWebRequest>();

        public static void SetProxy(string host, int port)
        {
            // A null or empty host clears the proxy; for example, SetProxy("", 8080) leaves mProxy
            // null.
            mProxy = (host == null || host == "") ? null : new WebProxy(host, port);
        }

        public static void postExecute(HttpPost post, Action<HttpResponse> done, int timeoutSeconds)
        {
            // The body comes from post.getData() and may be null; send then sends Content-Length 0
            // with no request stream.
            execute("POST", post.Url, post.ContentType, post.getData(), done, timeoutSeconds);
        }

        public static void putExecute(HttpPost put, Action<HttpResponse> done, int timeoutSeconds)
        {
            execute("PUT", put.Url, put.ContentType, put.getData(), done, timeoutSeconds);
        }

        public static void getExecute(Uri uri, Action<HttpResponse> done, int timeoutSeconds)
        {
            // GET passes no content type and no body; send skips the body step for GET.
            execute("GET", uri, null, null, done, timeoutSeconds);
        }

        public static void shutdown()
        {
            lock (mPending)
            {
                foreach (HttpWebRequest request in mPending)
                {
                    // Abort makes the pending GetResponse on the pool thread fail. That thread
                    // then finds the request already removed and drops the result.
                    request.Abort();
                }
                mPending.Clear();
            }
        }

        private static void execute(string method, Uri uri, string contentType, byte[] data, Action<HttpResponse> done, int timeoutSeconds)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = method;
            // Seconds become milliseconds; 30 gives 30000 both for the wait on the request and
            // response and for each stream read or write.
            request.Timeout = timeoutSeconds * 1000;
            request.ReadWriteTimeout = timeoutSeconds * 1000;
            if (mProxy != null)
            {
                request.Proxy = mProxy;
            }
            lock (mPending)
            {
                // The request is added before the work item is queued, so a shutdown right after
                // execute still aborts it.
                mPending.Add(request);
            }
            ThreadPool.QueueUserWorkItem(_ =>
            {
                HttpResponse response = send(request, contentType, data);
                lock (mPending)
                {
                    // Removed already: shutdown aborted it, so nobody waits for the answer.
                    if (!mPending.Remove(request))
                    {
                        return;
                    }
                }
                // This runs outside the lock, on the pool thread, with a null response when send
                // got no HTTP reply; the action must not assume it is on the UI thread.
                done(response);
            });
        }

        private static HttpResponse send(HttpWebRequest request, string contentType, byte[] data)
        {
            try
            {
                if (request.Method != "GET")
                {
                    request.ContentType = contentType;
                    // This is set even without a body, so a PUT with null data goes out with
                    // Content-Length 0 and no request stream is opened.
                    request.ContentLength = data == null ? 0 : data.Length;
                    if (data != null && data.Length > 0)
                    {
                        using (Stream stream = request.GetRequestStream())
                        {
                            stream.Write(data, 0, data.Length);
                        }
                    }
                }
                // The response is disposed only after read has copied the body out.
                using (HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse())
                {
                    return read(webResponse);
                }
            }
            catch (WebException e)
            {
                // A failed status still carries an answer; only the other failures give null.
                HttpWebResponse webResponse = e.Response as HttpWebResponse;
                if (webResponse != null)
                {
                    using (webResponse)
                    {
                        return read(webResponse);
                    }
                }
                // Only the method and the URI path go into the log, not the host or the query.
                log.Warn(request.Method + " " + request.RequestUri.AbsolutePath + " failed: " + e.Message);
                return null;
            }
            catch (Exception e)
            {
                log.Warn(request.Method + " " + request.RequestUri.AbsolutePath + " failed: " + e.Message);
                return null;
            }
        }

        private static HttpResponse read(HttpWebResponse webResponse)
        {
            HttpResponse response = new HttpResponse();
            response.Code = (int)webResponse.StatusCode;
            using (Stream stream = webResponse.GetResponseStream())
            using (MemoryStream memory = new MemoryStream())
            {
                // The whole reply is buffered in memory before it is decoded.
                stream.CopyTo(memory);
                response.Data = memory.ToArray();
            }
            // The body is decoded as UTF-8 whatever charset the reply declares; Data keeps the raw
            // bytes.
            response.Body = System.Text.Encoding.UTF8.GetString(response.Data);
            return response;
        }
    }
}
