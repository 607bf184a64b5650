/*
 * Sends HTTP requests for SNS calls on a thread-pool thread and hands the response body to a
 * callback. `GetCommand` packs the URL, parameters, method and callback into a `RequestInfo` and
 * queues `Request`. `Request` builds the URI, applies the user agent and the optional proxy, sends
 * the request and reads the body. The callback then runs on the pool thread, receiving an empty
 * string when the request failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Threading;

namespace BELMEZA.NorriLor.Engine
{
    public delegate void AgencySNSCallback(string data);

    public class AgencySNS
    {
        public WebProxy Proxy { get; set; }

        /// <summary>
        /// Returns at once. The callback is later invoked on a thread-pool thread, not the caller's
        /// thread.
        /// </summary>
        public void GetCommand(string url, Dictionary<string  , string> parameters, AgencySNSCallback callback)
        {
            RequestInfo state = new RequestInfo();
            state.url = url;
            state.parameters = parameters;
            state.method = RequestMethod.Get;
            state.callback = callback;

            WaitCallback wc = new WaitCallback(Request);
            ThreadPool.QueueUserWorkItem(wc, state);
        }

        /// <summary>
        /// Pairs with a null or empty value are left out, and keys and values are percent-escaped.
        /// For example, {a: "x y", b: ""} gives "a=x%20y".
        /// </summary>
        public static string BuildQueryString(Dictionary<string, string> parameters)
        {
            List<string> list = new List<string>();
            foreach (KeyValuePair<string, string> pair in parameters)
            {
                if (!string.IsNullOrEmpty(pair.Value))
                {
                    list.Add(string.Format("{0}={1}", Uri.EscapeDataString(pair.Key), Uri.EscapeDataString(pair.Value)));
                }
            }
            return string.Join("&", list.ToArray());
        }

        private void Request(object state)
        {
            RequestInfo requestInfo = state as RequestInfo;
            if (requestInfo == null)
                return;

            string uriString = string.Empty;

            UriBuilder sb = new UriBuilder(requestInfo.url);
            string data = string.Empty;
            // With both methods the parameters go into the URL query. POST also sends them as a
            // form body further on.
            switch (requestInfo.method)
            {
                case RequestMethod.Get:
                    sb.Query = BuildQueryString(requestInfo.parameters);
                    break;
                case RequestMethod.Post:
                    sb.Query = BuildQueryString(requestInfo.parameters);
                    break;
            }

            HttpWebRequest httpWebRequest = WebRequest.Create(sb.Uri) as HttpWebRequest;            
            // Disabling `Expect100Continue` sends the POST body right away instead of first
            // waiting for a 100-Continue reply.
            httpWebRequest.ServicePoint.Expect100Continue = false;
            httpWebRequest.UserAgent = CloudCommand.GetUseragent();
            if (Proxy != null)
            {
                // When the proxy has credentials set, the request is also told to use the default
                // credentials.
                if (Proxy.Credentials != null)
                {
                    httpWebRequest.UseDefaultCredentials = true;
                }
                httpWebRequest.Proxy = Proxy;
            }
            switch (requestInfo.method)
            {
                case RequestMethod.Get:
                    httpWebRequest.Method = "GET";
                    break;

                case RequestMethod.Post:
                    httpWebRequest.Method = "POST";
                    httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                    // A failure while writing the form body is ignored, so the request still
                    // continues to `GetResponse`.
                    using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        try
                        {
                            streamWriter.Write(BuildQueryString(requestInfo.parameters));
                        }
                        catch (Exception ex)
                        {
                        	
                        }
                        finally
                        {
                            streamWriter.Close();
                        }
                    }
                    break;
            }
            try
            {
                using (WebResponse webResponse = httpWebRequest.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
                    {
                        try
                        {
                            data = reader.ReadToEnd();
                        }
                        catch (Exception ex)
                        {
                            throw;
                        }
                        finally
                        {

                            reader.Close();
                        }
                    }
                    webResponse.Close();
                }
            }
            catch (WebException we)
            {
                if (we.Response != null)
                {
                    using (StreamReader reader = new StreamReader(we.Response.GetResponseStream()))
                    {
                        reader.ReadToEnd();
                        reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            
            // The callback runs after both success and failure, so callers cannot tell an error
            // from an empty body.
            if (requestInfo.callback != null)
                requestInfo.callback.Invoke(data);
        }

    }

    internal enum RequestMethod
    {
        Get = 0,
        Post = 1,
    }
    /// <summary>
    /// Per-request state passed to `Request` through the thread pool's state object.
    /// </summary>
    internal class RequestInfo
    {
        public string url;
        public RequestMethod method;
        public Dictionary<string, string> parameters;
        public AgencySNSCallback callback;
    }
}
