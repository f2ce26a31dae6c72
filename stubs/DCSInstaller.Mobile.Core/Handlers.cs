// Replacement for the maker's mobile core: the handlers of the web page's app requests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DCSInstaller.Mobile.Core.Models;
using DCSInstaller.Mobile.Core.Providers;

namespace DCSInstaller.Mobile.Core.Handlers
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HandlerAttribute : Attribute
    {
        public HandlerAttribute(string scheme, string scope)
        {
            Scheme = scheme;
            Scope = scope;
        }

        public string Scheme { get; }

        public string Scope { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RouteAttribute : Attribute
    {
        public RouteAttribute(string path, string[] methods)
        {
            Path = path;
            Methods = methods;
        }

        public string Path { get; }

        public string[] Methods { get; }
    }
}

namespace DCSInstaller.Mobile.Core.Handlers.Http
{
    public abstract class HttptHandler
    {
        public abstract string Scope { get; }

        public abstract EmbeddedResourceProvider Providers { get; }

        // Calls the [Route] for the request's path and method, else answers from the Providers.
        public async Task<object> Handle(HttpRequestDataModel request)
        {
            var route = GetType().GetMethods().FirstOrDefault(method => method.GetCustomAttribute<RouteAttribute>() is RouteAttribute r
                && r.Path == request.Path && r.Methods.Contains(request.Method, StringComparer.OrdinalIgnoreCase));
            if (route == null)
                return Providers.Get(request.Path);
            return await (dynamic)route.Invoke(this, new object[] { request });
        }
    }
}

namespace DCSInstaller.Mobile.Core.Models
{
    public class HttpRequestDataModel
    {
        public HttpRequestDataModel(string method, Uri url, IDictionary<string, string> headers = null)
        {
            Method = method;
            Url = url;
            Headers = headers ?? new Dictionary<string, string>();
            foreach (var pair in url.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2)))
                QueryParams[Uri.UnescapeDataString(pair[0])] = pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : "";
        }

        public string Method { get; }

        public Uri Url { get; }

        public string Path => Url.AbsolutePath.Trim('/');

        public IDictionary<string, string> Headers { get; }

        public Dictionary<string, string> QueryParams { get; } = new Dictionary<string, string>();

        // The first language of the request's Accept-Language header, else the device's.
        public CultureInfo GetCulture() => Headers.TryGetValue("Accept-Language", out var languages)
            ? CultureInfo.GetCultureInfo(languages.Split(',', ';')[0].Trim())
            : CultureInfo.CurrentUICulture;
    }
}
