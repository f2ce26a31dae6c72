// Replacement for the maker's mobile core: the host and the web screen. The web view, a renderer, is
// not rebuilt: the screen keeps its address, and the view's requests come in through HandleRequest.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Autofac;
using DCSInstaller.Mobile.Core.Handlers.Http;
using DCSInstaller.Mobile.Core.Models;

namespace DCSInstaller.Mobile.Core.Droid
{
    public class AndroidHost : IHost
    {
        // Nothing that this app uses is kept by the host.
        public static void Initialize(Application application, AppConfig config)
        {
        }
    }
}

namespace DCSInstaller.Mobile.Core.Droid.WebActivity
{
    public class MainWebActivity : Activity
    {
        public string Url { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Url = App.Config.DcsInstallerWebAppBaseUrl;
        }

        // Hands a request of the page to the handler for the URL's scheme and host; null where none answers.
        public async Task<object> HandleRequest(string method, string url, IDictionary<string, string> headers = null)
        {
            App.Debug(() => method + " " + url);
            var request = new HttpRequestDataModel(method, new Uri(url), headers);
            var handler = App.Container.ResolveOptionalKeyed<object>(request.Url.Scheme + "://" + request.Url.Host) as HttptHandler;
            return handler == null ? null : await handler.Handle(request);
        }
    }
}
