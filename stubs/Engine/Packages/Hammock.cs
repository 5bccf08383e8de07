// Stand-in for the Hammock REST client (Hammock, Hammock.Serialization): the types the game uses, handing on to HttpClient.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Hammock.Serialization;

namespace Hammock.Serialization
{
    public interface ISerializer
    {
        string ContentType { get; }
        string Serialize(object instance, Type type);
    }

    public interface IDeserializer
    {
        object Deserialize(RestResponse response, Type type);
        T Deserialize<T>(RestResponse<T> response);
    }

    public class Utf8Serializer { }
}

namespace Hammock
{
    public delegate void RestCallback<T>(RestRequest request, RestResponse<T> response, object userState);

    public class RestRequest
    {
        public string Path { get; set; }
    }

    public class RestResponseBase
    {
        public string Content { get; set; }
        public string ContentType { get; set; }
        public NameValueCollection Cookies { get; set; }
        public NameValueCollection Headers { get; set; }
        public HttpResponseMessage InnerResponse { get; set; }
        public Exception InnerException { get; set; }
        public object Tag { get; set; }
        public DateTime? RequestDate { get; set; }
        public bool RequestKeptAlive { get; set; }
        public string RequestMethod { get; set; }
        public Uri RequestUri { get; set; }
        public DateTime? ResponseDate { get; set; }
        public Uri ResponseUri { get; set; }
        public bool SkippedDueToRateLimitingRule { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string StatusDescription { get; set; }
        public bool IsMock { get; set; }
        public bool TimedOut { get; set; }
        public int TimesTried { get; set; }
    }

    public class RestResponse : RestResponseBase { }

    public class RestResponse<T> : RestResponseBase
    {
        public T ContentEntity { get; set; }
    }

    public class RestClient
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        public string Authority { get; set; }
        public ISerializer Serializer { get; set; }
        public IDeserializer Deserializer { get; set; }

        // Runs the GET off the main thread and posts the callback to the caller's SynchronizationContext.
        public void BeginRequest<T>(RestRequest request, RestCallback<T> callback)
        {
            var ctx = SynchronizationContext.Current;
            Task.Run(() =>
            {
                var r = Send(request, new RestResponse<T>());
                if (Deserializer != null && r.InnerException == null) r.ContentEntity = Deserializer.Deserialize(r);
                if (ctx != null) ctx.Post(_ => callback(request, r, null), null); else callback(request, r, null);
            });
        }

        R Send<R>(RestRequest request, R r) where R : RestResponseBase
        {
            var url = Authority.TrimEnd('/') + "/" + (request.Path ?? "").TrimStart('/');
            // Every request goes out as a GET with no body or extra headers in this stub, unlike
            // Hammock, which sends the method, parameters and headers set on the request.
            var msg = new HttpRequestMessage(HttpMethod.Get, url);
            r.RequestUri = msg.RequestUri;
            r.RequestMethod = msg.Method.Method;
            r.RequestDate = DateTime.Now;
            r.TimesTried = 1;
            r.Cookies = new NameValueCollection();
            r.Headers = new NameValueCollection();
            r.ContentType = "";
            try
            {
                var resp = http.Send(msg);
                r.InnerResponse = resp;
                r.StatusCode = resp.StatusCode;
                r.StatusDescription = resp.ReasonPhrase;
                r.ResponseUri = resp.RequestMessage?.RequestUri;
                r.ContentType = resp.Content.Headers.ContentType?.ToString() ?? "";
                foreach (var h in resp.Headers.Concat(resp.Content.Headers)) r.Headers.Add(h.Key, string.Join(",", h.Value));
                using (var reader = new StreamReader(resp.Content.ReadAsStream(), Encoding.UTF8)) r.Content = reader.ReadToEnd();
            }
            catch (Exception e)
            {
                r.InnerException = e;
                r.TimedOut = e is TaskCanceledException;
            }
            r.ResponseDate = DateTime.Now;
            return r;
        }
    }
}
