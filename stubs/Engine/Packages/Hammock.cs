// Stand-in for the Hammock REST client (Hammock, Hammock.Serialization, Hammock.Web): the types the game uses, handing on to HttpClient.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Hammock.Serialization;
using Hammock.Web;

namespace Hammock.Web
{
    public enum WebMethod { Get, Post, Delete, Put, Head, Options }
}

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

    public class Utf8Serializer
    {
        public virtual Encoding ContentEncoding => Encoding.UTF8;
    }
}

namespace Hammock
{
    public delegate void RestCallback(RestRequest request, RestResponse response, object userState);
    public delegate void RestCallback<T>(RestRequest request, RestResponse<T> response, object userState);

    public class RestRequest
    {
        public string Path { get; set; }
        public WebMethod? Method { get; set; }
        public object UserState { get; set; }
        internal readonly NameValueCollection headers = new NameValueCollection(), parameters = new NameValueCollection();
        public void AddHeader(string name, string value) => headers.Add(name, value);
        public void AddParameter(string name, string value) => parameters.Add(name, value);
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

        public RestResponse Request(RestRequest request) => Send(request, new RestResponse());

        public RestResponse<T> Request<T>(RestRequest request)
        {
            var r = Send(request, new RestResponse<T>());
            if (Deserializer != null && r.InnerException == null) r.ContentEntity = Deserializer.Deserialize(r);
            return r;
        }

        // Runs the call off the main thread and posts the callback to the caller's SynchronizationContext.
        public void BeginRequest(RestRequest request, RestCallback callback) => Begin(() => Request(request), r => callback(request, r, request.UserState));

        public void BeginRequest<T>(RestRequest request, RestCallback<T> callback) => Begin(() => Request<T>(request), r => callback(request, r, request.UserState));

        static void Begin<R>(Func<R> call, Action<R> done)
        {
            var ctx = SynchronizationContext.Current;
            Task.Run(() =>
            {
                var r = call();
                if (ctx != null) ctx.Post(_ => done(r), null); else done(r);
            });
        }

        R Send<R>(RestRequest request, R r) where R : RestResponseBase
        {
            var url = Authority.TrimEnd('/') + "/" + (request.Path ?? "").TrimStart('/');
            var query = string.Join("&", request.parameters.AllKeys.Select(k => Uri.EscapeDataString(k) + "=" + Uri.EscapeDataString(request.parameters[k])));
            if (query.Length > 0) url += (url.Contains('?') ? "&" : "?") + query;
            var method = request.Method ?? WebMethod.Get;
            var msg = new HttpRequestMessage(new HttpMethod(method.ToString().ToUpperInvariant()), url);
            foreach (var k in request.headers.AllKeys) msg.Headers.TryAddWithoutValidation(k, request.headers[k]);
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
                r.ContentType = resp.Content.Headers.ContentType?.MediaType ?? "";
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
