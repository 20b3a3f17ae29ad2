// Stand-in for the SimpleHTTP library (not available here): sends a request through System.Net.Http; the answer arrives within the frame (time here is simulated) and the coroutine goes on the next one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace SimpleHTTP
{
    public class Client
    {
        static readonly object httpLock = new object();
        static HttpClient http;
        static string httpProxy;

        Response response;
        string error;
        bool successful;

        public IEnumerator Send(Request request)
        {
            response = null;
            error = null;
            successful = false;
            Exchange(request).Wait();
            yield return null;
        }

        public bool IsSuccessful()
        {
            return successful;
        }

        public Response Response()
        {
            return response;
        }

        public string Error()
        {
            return error;
        }

        async Task Exchange(Request request)
        {
            try
            {
                using HttpRequestMessage message = new HttpRequestMessage(request.Body == null ? HttpMethod.Get : HttpMethod.Post, request.Url);
                if (request.Body != null)
                {
                    message.Content = new StringContent(request.Body.Text ?? string.Empty, Encoding.UTF8);
                    message.Content.Headers.ContentType = new MediaTypeHeaderValue(request.Body.ContentType);
                }
                foreach (KeyValuePair<string, string> header in request.Headers)
                {
                    if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (message.Content != null && MediaTypeHeaderValue.TryParse(header.Value, out MediaTypeHeaderValue contentType))
                        {
                            message.Content.Headers.ContentType = contentType;
                        }
                        continue;
                    }
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                using HttpResponseMessage answer = await SharedHttpClient().SendAsync(message).ConfigureAwait(false);
                string body = await answer.Content.ReadAsStringAsync().ConfigureAwait(false);
                response = new Response((long)answer.StatusCode, body);
                successful = answer.IsSuccessStatusCode;
                if (!successful)
                {
                    error = "HTTP/" + answer.Version + " " + (int)answer.StatusCode + " " + answer.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e is TaskCanceledException ? "Request timeout" : e.Message;
                successful = false;
            }
        }

        static HttpClient SharedHttpClient()
        {
            string proxy = Environment.GetEnvironmentVariable("http_proxy");
            if (string.IsNullOrEmpty(proxy))
            {
                proxy = Environment.GetEnvironmentVariable("HTTP_PROXY");
            }
            proxy ??= string.Empty;
            lock (httpLock)
            {
                if (http == null || httpProxy != proxy)
                {
                    HttpClientHandler handler = new HttpClientHandler { UseProxy = true };
                    if (proxy.Length > 0)
                    {
                        handler.Proxy = new WebProxy(proxy);
                    }
                    http = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(5) };
                    httpProxy = proxy;
                }
                return http;
            }
        }
    }
}
