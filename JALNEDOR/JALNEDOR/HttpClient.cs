/*
 * Runs blocking HttpWebRequest calls inside Task.Factory.StartNew so that callers can await a
 * plain string result. HttpPostAsync can write a UTF-8 body. HttpGetAsync builds its URL with
 * GetQueryString. Both read the whole response as UTF-8 text. If a request fails, the task still
 * completes normally: the exception is logged through LogHelper and its Message is returned where
 * the body would be. _HandleException is a separate helper that turns an exception into a
 * RespStatus and a message on a Response object.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Threading;
using System;
using System.Text;
using System.IO;
using CyroZa;

namespace JALNEDOR
{
    public static class HttpClient
    {
        public static async Task<string> HttpPostAsync(string url, string req_data, 
            string user_agent = "Windows NT 6.1", string content_type = "application/json", string accept = "application/json")
        {
            // The default token can never be cancelled, so once a request starts it runs until it
            // completes or fails.
            CancellationToken cancellationToken = default(CancellationToken);

            return await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                string resp = "";
                try
                {
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";
                    request.UserAgent = user_agent;
                    request.ContentType = content_type;
                    request.Accept = accept;
                    request.Headers.Add("Accept-Charset", "utf-8");

                    // A null or empty req_data sends no body and leaves ContentLength unset.
                    if (!string.IsNullOrEmpty(req_data))
                    {
                        // ContentLength is the UTF-8 byte count, not the character count. For
                        // example, "é" is one character but two bytes. It is set before
                        // GetRequestStream because HttpWebRequest rejects changes to it once the
                        // stream is open.
                        byte[] body = Encoding.UTF8.GetBytes(req_data.ToString());
                        request.ContentLength = body.Length;
                        using (Stream stream = request.GetRequestStream())
                        {
                            stream.Write(body, 0, body.Length);
                            stream.Flush();
                            stream.Close();
                        }
                    }

                    using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                    {
                        // The body is decoded as UTF-8 whatever charset the server declares.
                        StreamReader streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                        resp = streamReader.ReadToEnd();
                    }

                    return resp;
                }
                catch (Exception e)
                {
                    // Any failure is logged in full and only its short message is returned. This
                    // includes an error status that GetResponse raises as a WebException. The
                    // returned string is therefore either the response body or an exception
                    // message.
                    LogHelper.Error("Exp390092 : " + e.ToString());
                    return e.Message;
                }

            }, cancellationToken);
        }

        public static async Task<string> HttpGetAsync(string url, IDictionary<string, object> args, 
            string content_type = "application/json", bool print = false)
        {
            CancellationToken cancellationToken = default(CancellationToken);

            return await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                string resp = "";
                try
                {
                    // The query is appended only when args is non-null and yields non-empty text.
                    // For example, "/p" with {a:1} becomes "/p?a=1".
                    var complete_url = url;
                    if (args != null)
                    {
                        var qstr = GetQueryString(args);
                        if (!string.IsNullOrEmpty(qstr))
                        {
                            complete_url = complete_url + "?" + qstr;
                        }
                    }

                    // With print set, the full URL, query included, is written to the info log
                    // before the request is sent.
                    if (print)
                        LogHelper.Info("Http get async : '" + complete_url + "'.");

                    HttpWebRequest request = WebRequest.Create(complete_url) as HttpWebRequest;
                    request.Method = "GET";
                    request.ContentType = content_type;


                    using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                    {
                        StreamReader streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                        resp = streamReader.ReadToEnd();
                    }
                    return resp;
                }
                catch (Exception e)
                {
                    LogHelper.Error("Exp390095 : " + e.ToString());
                    return e.Message;
                }

            }, cancellationToken);
        }

        /// <summary>
        /// Maps an exception onto resp. Transport failures (connect, send, receive, pipeline,
        /// closed connection, timeout, name resolution) become ServerError. UnknownError and
        /// CacheEntryNotFound become CustomError. MessageLengthLimitExceeded becomes
        /// EntityTooLarge. Any other WebException status, or any non-web exception, becomes
        /// InternalServerError. Message is always the full e.ToString() text.
        /// </summary>
        static void _HandleException<TResult>(ref Response<TResult> resp, Exception e)
        {
            WebException webEx = e as WebException;
            if (webEx != null)
            {
                switch (webEx.Status)
                {
                    case WebExceptionStatus.Success:
                        resp.Status = RespStatus.OK;
                        break;
                    case WebExceptionStatus.ConnectFailure:
                    case WebExceptionStatus.SendFailure:
                    case WebExceptionStatus.ReceiveFailure:
                    case WebExceptionStatus.PipelineFailure:
                    case WebExceptionStatus.ConnectionClosed:
                    case WebExceptionStatus.Timeout:
                    case WebExceptionStatus.NameResolutionFailure:
                        resp.Status = RespStatus.ServerError;
                        break;
                    case WebExceptionStatus.UnknownError:
                        resp.Status = RespStatus.CustomError;
                        break;
                    case WebExceptionStatus.MessageLengthLimitExceeded:
                        resp.Status = RespStatus.EntityTooLarge;
                        break;
                    case WebExceptionStatus.CacheEntryNotFound:
                        resp.Status = RespStatus.CustomError;
                        break;
                    default:
                        resp.Status = RespStatus.InternalServerError;
                        break;
                }
            }
            else
            {
                resp.Status = RespStatus.InternalServerError;
            }
            resp.Message = e.ToString();
        }

        /// <summary>
        /// Joins the pairs as key=value with "&amp;" between them, in the dictionary's enumeration
        /// order. Keys and values are appended as their ToString text without escaping, and a null
        /// value gives "key=". For example, {a:1, b:"x"} gives "a=1&amp;b=x". Null or empty args
        /// give "".
        /// </summary>
        public static string GetQueryString(IDictionary<string, object> args)
        {
            if (args == null || args.Count == 0)
                return "";

            int count = args.Count;
            StringBuilder ret = new StringBuilder();
            int i = 0;
            foreach (var kv in args)
            {
                if (i != 0)
                {
                    ret.Append("&");
                }

                ret.Append(kv.Key);
                ret.Append("=");
                ret.Append(kv.Value);
                i++;
            }

            return ret.ToString();
        }
    }
}
