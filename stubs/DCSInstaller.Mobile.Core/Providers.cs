// Replacement for the maker's mobile core: files embedded in an assembly.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DCSInstaller.Mobile.Core.Providers
{
    public class EmbeddedResourceProvider
    {
        readonly Assembly assembly;

        public EmbeddedResourceProvider(Assembly assembly) => this.assembly = assembly;

        // The file embedded under that path (folders joined by dots), or null.
        public Stream Get(string path) => assembly.GetManifestResourceStream(path.Replace('/', '.'));
    }

    // Texts by language in an embedded JSON file.
    public class LocaleProvider : IDisposable
    {
        readonly Stream stream;

        public LocaleProvider(Assembly assembly, string name) => stream = assembly.GetManifestResourceStream(name);

        public JToken Locale { get; private set; }

        // Locale: the culture's language, else English, then each non-null key of the path in turn.
        public void SetCultureAndPath(CultureInfo culture, string[] path)
        {
            var texts = JToken.ReadFrom(new JsonTextReader(new StreamReader(stream)));
            Locale = texts[culture.TwoLetterISOLanguageName] ?? texts["en"];
            foreach (var key in path)
            {
                if (key != null)
                    Locale = Locale[key];
            }
        }

        public void Dispose() => stream.Dispose();
    }
}
