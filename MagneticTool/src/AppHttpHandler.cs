/*
 * Serves HTTP requests in the "app" scope, with embedded resources read from this assembly. The
 * on-boarding route takes an optional id query parameter and the request culture, and returns the
 * matching localized JSON from the embedded onboarding resource.
 */
using System.Reflection;
using System.Threading.Tasks;
using DCSInstaller.Mobile.Core.Handlers;
using DCSInstaller.Mobile.Core.Handlers.Http;
using DCSInstaller.Mobile.Core.Models;
using DCSInstaller.Mobile.Core.Providers;
using Newtonsoft.Json.Linq;

namespace MagneticTool
{
  [Handler("http", "app")]
  public class AppHttpHandler : HttptHandler
  {

    public EmbeddedResourceProvider _Providers;
    public Assembly Assembly => typeof(AppHttpHandler).Assembly;

    public override string Scope => AppConstants.Scope;

    /// <summary>
    /// The provider is created on first access and kept in the field for later calls.
    /// </summary>
    public override EmbeddedResourceProvider Providers => _Providers ?? (_Providers = new EmbeddedResourceProvider(Assembly));

    [Route("on-boarding", new string[] { "get", "post" })]
    public virtual async Task<JToken> OnBoarding(HttpRequestDataModel request)
    {
      using (var provider = new LocaleProvider(Assembly, "resources.onboarding.json"))
      {
        request.QueryParams.TryGetValue("id", out var id);
        // If the request has no id, id keeps its default value and is still passed as the path.
        provider.SetCultureAndPath(request.GetCulture(), new string[] { id });
        // Locale is read before the using block disposes the provider.
        return await Task.FromResult(provider.Locale);
      }
    }
  }
}
