// Stand-in for Android (Mono.Android): contexts, resources, preferences. The app's data folder is $HOME.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Hardware;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string SensorService = "sensor";

        static readonly SensorManager sensorManager = new SensorManager();

        internal static string DataDir => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        public string PackageName => (string)XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root.Attribute("package");

        public Resources Resources => new Resources(this);

        public string GetString(int resId) => Resources.GetString(resId);

        /// <summary>
        /// Any name other than SensorService gives null in this stub, while Android returns its
        /// other system services.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == SensorService ? sensorManager : null;
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor Remove(string key);

        bool Commit();
    }

    // One preferences file in Android's form, read when asked and written on Commit.
    sealed class SharedPreferences : ISharedPreferences
    {
        readonly string path;

        internal SharedPreferences(string path) => this.path = path;

        /// <summary>
        /// The file is loaded again on every read and every commit here, unlike Android, which
        /// keeps loaded preferences in memory.
        /// </summary>
        XElement Load() => File.Exists(path) ? XDocument.Load(path, LoadOptions.PreserveWhitespace).Root : new XElement("map");

        IEnumerable<XElement> Entries(XElement map, string key) => map.Elements().Where(e => (string)e.Attribute("name") == key);

        /// <summary>
        /// A value of another type under the key gives defValue in this stub, while Android throws
        /// a ClassCastException.
        /// </summary>
        public string GetString(string key, string defValue) => (string)Entries(Load(), key).FirstOrDefault(e => e.Name == "string") ?? defValue;

        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferences preferences;
            readonly Dictionary<string, string> changes = new Dictionary<string, string>();
            internal Editor(SharedPreferences preferences) => this.preferences = preferences;

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor Remove(string key)
            {
                changes[key] = null;
                return this;
            }

            public bool Commit()
            {
                var map = preferences.Load();
                foreach (var change in changes)
                {
                    preferences.Entries(map, change.Key).Remove();
                    if (change.Value != null)
                        map.Add(new XElement("string", new XAttribute("name", change.Key), change.Value));
                }
                Directory.CreateDirectory(Path.GetDirectoryName(preferences.path));
                map.Save(preferences.path);
                return true;
            }
        }
    }
}

namespace Android.Content.Res
{
    // An id's name in the app's Resource class, and that name's value in its Resources/values/*.xml.
    public class Resources
    {
        readonly Type resource;

        internal Resources(Context context) => resource = context.GetType().Assembly.GetTypes().Single(t => t.Name == "Resource" && !t.IsNested);

        public bool GetBoolean(int id) => bool.Parse(Value(id, "Boolean", "bool"));

        public string GetString(int id) => Value(id, "String", "string");

        string Value(int id, string kind, string tag)
        {
            // An id or name that is not found makes Single throw InvalidOperationException here,
            // where Android throws Resources.NotFoundException.
            var name = resource.GetNestedType(kind).GetFields().Single(f => (int)f.GetValue(null) == id).Name;
            return Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "values"), "*.xml")
                .SelectMany(file => XDocument.Load(file).Root.Elements(tag))
                .Single(e => (string)e.Attribute("name") == name).Value;
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1,
        FullSensor = 10
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
            new SharedPreferences(Path.Combine(Context.DataDir, "shared_prefs", context.PackageName + "_preferences.xml"));
    }
}
