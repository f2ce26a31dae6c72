/*
 * Drives the app through the stubbed Android and core layers. Phone creates the application and
 * its main screen once per run, with HOME pointed at a new temporary folder, and each test class
 * reaches the container through it, so startup has always happened first. AppTests sends web-page
 * requests through the screen's HandleRequest. SensorTests plays magnetometer readings into the
 * shared SensorManager and collects ReadingChanged events. LegacyTests stores recordings in the
 * default shared preferences and checks the zip archive that the export service builds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Hardware;
using Android.Preferences;
using Android.Runtime;
using Autofac;
using DCSInstaller.Mobile.Core;
using MagneticTool.Droid;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TelvoNix.MagneticTool;
using TelvoNix.MagneticTool.Droid;
using TelvoNix.MagneticTool.Droid.Legacy;
using TelvoNix.MagneticTool.Legacy;
using TelvoNix.MagneticTool.MagnitudeCalculations;
using Xunit;
using static TelvoNix.MagneticTool.Models.MagneticFieldCalibrationAccuracy;

namespace MagneticTool.Tests
{
    // Starts the app and its screen once, as Android does, on a device with a new data folder.
    static class Phone
    {
        /// <summary>
        /// Lazy, in its default thread-safe mode, runs the start once, on first use by whichever
        /// test comes first.
        /// </summary>
        static readonly Lazy<MainActivity> screen = new Lazy<MainActivity>(() =>
        {
            // This must precede everything else, because Context.DataDir and App.GetFileRoot take
            // the user profile folder, which comes from HOME on Unix; preferences and files then
            // land in a folder that no earlier run has touched.
            Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory().FullName);
            // The constructor is looked up among non-public ones, matching the protected
            // Application constructor, and a zero handle is passed as the Java reference.
            var app = (MainApp)Activator.CreateInstance(typeof(MainApp), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
            app.OnCreate();
            return Activity.Start<MainActivity>();
        });

        public static MainActivity Screen => screen.Value;

        public static T Resolve<T>()
        {
            // Reading Screen first makes sure the app and screen are started before the container
            // is used.
            _ = Screen;
            return App.Container.Resolve<T>();
        }
    }

    public class AppTests
    {
        [Fact]
        public void StartsWithConfigServicesAndScreen()
        {
            var screen = Phone.Screen;
            // The expected values are read from the same strings.xml that the Resources stub
            // reads, keyed by each element's name attribute; ToDictionary throws if two elements
            // share a name.
            var strings = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "values", "strings.xml")).Root.Elements()
                .ToDictionary(e => (string)e.Attribute("name"), e => e.Value);

            // The stub's Application constructor sets Application.Context, so this checks that
            // MainApp.Current is that same instance.
            Assert.Same(MainApp.Current, Application.Context);
            Assert.Equal(strings["DCSInstallerWebAppBaseUrl"], App.Config.DcsInstallerWebAppBaseUrl);
            Assert.Equal(strings["DCSInstallerApiHost"], App.Config.DcsInstallerApiHost);
            Assert.Equal(strings["DCSInstallerInstabugToken"], App.Config.DcsInstallerInstabugToken);
            Assert.IsType<MagneticSensorService>(Phone.Resolve<IMagneticSensorService>());
            Assert.IsType<LegacyTestPhotosExportService>(Phone.Resolve<ILegacyTestPhotosExportService>());
            // FullSensor can only come from MainActivity's [Activity] attribute, since Start falls
            // back to Unspecified.
            Assert.Equal(ScreenOrientation.FullSensor, screen.RequestedOrientation);
            Assert.Equal(strings["DCSInstallerWebAppBaseUrl"], screen.Url);
        }

        /// <summary>
        /// The Accept-Language header is sent only when a language is given; the cast to JToken
        /// suits JSON routes only, and a Stream answer would throw InvalidCastException.
        /// </summary>
        static async Task<JToken> Ask(string method, string url, string language = null) =>
            (JToken)await Phone.Screen.HandleRequest(method, url, language == null ? null : new Dictionary<string, string> { ["Accept-Language"] = language });

        [Fact]
        public async Task OnBoardingAnswersOneStepOrAllToPost()
        {
            CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            // A GET with ?id=2 gives a single step, while a POST to the same path, with the method
            // matched case-insensitively, gives every step keyed "1" to "3".
            Assert.Equal("Calibrate", (string)(await Ask("get", "http://app/on-boarding?id=2"))["title"]);
            var steps = (JObject)await Ask("POST", "http://app/on-boarding");
            Assert.Equal(new[] { "1", "2", "3" }, steps.Properties().Select(p => p.Name));
            Assert.Equal("Welcome", (string)steps["1"]["title"]);
        }

        [Fact]
        public async Task OnBoardingSpeaksTheLanguageAskedForElseEnglish()
        {
            // With no header the current UI culture picks the language (de-DE gives German); a
            // header outranks the culture, and fr-FR, which has no texts, falls back to English.
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            Assert.Equal("Willkommen", (string)(await Ask("get", "http://app/on-boarding?id=1"))["title"]);
            Assert.Equal("Welcome", (string)(await Ask("get", "http://app/on-boarding?id=1", "fr-FR,fr;q=0.9"))["title"]);
            CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            Assert.Equal("Willkommen", (string)(await Ask("get", "http://app/on-boarding?id=1", "de"))["title"]);
        }

        [Fact]
        public async Task PathWithNoRouteIsAnsweredFromEmbeddedFiles()
        {
            // Each of these gets null: a path with no route and no embedded file, an unrouted
            // method on a routed path that has no file behind it, and a host with no registered
            // handler.
            Assert.Null(await Phone.Screen.HandleRequest("get", "http://app/no-such-page"));
            Assert.Null(await Phone.Screen.HandleRequest("delete", "http://app/on-boarding"));
            Assert.Null(await Phone.Screen.HandleRequest("get", "http://other/on-boarding"));
            // The path resources/onboarding.json becomes the resource name
            // resources.onboarding.json, with slashes turned to dots, in the Providers' assembly.
            var file = Assert.IsAssignableFrom<Stream>(await Phone.Screen.HandleRequest("get", "http://app/resources/onboarding.json"));
            Assert.Contains("Willkommen", new StreamReader(file).ReadToEnd());
        }
    }

    public class SensorTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so readings starts empty every time; the
        /// SensorManager is the static one in Context, shared by every test.
        /// </summary>
        readonly IMagneticSensorService sensor = Phone.Resolve<IMagneticSensorService>();
        readonly SensorManager device = (SensorManager)Application.Context.GetSystemService(Context.SensorService);
        readonly List<MagneticField> readings = new List<MagneticField>();

        public SensorTests()
        {
            sensor.ReadingChanged += OnReading;
            // Start with no argument uses SensorSpeed.Game.
            sensor.Start();
        }

        void OnReading(object sender, MagneticField field) => readings.Add(field);

        // A test that removed the handler itself has already stopped the sensor.
        public void Dispose()
        {
            if (sensor.IsMonitoring)
                sensor.ReadingChanged -= OnReading;
        }

        [Fact]
        public void ReadingGivesFieldStrengthAndAccuracyOfStatus()
        {
            // Statuses 1 and -1 have no name in the SensorStatus stub but are still cast. Each
            // status differs from the one before, so OnAccuracyChanged fires before every reading.
            // The values (3, 4, 12) give sqrt(9 + 16 + 144) = sqrt(169) = 13.
            foreach (var status in new[] { 3, 2, 1, 0, -1 })
                device.Play((SensorStatus)status, 3, 4, 12);

            Assert.All(readings, field => Assert.Equal(13, field.EMF, 5));
            // Expected mapping: 3 gives HIGH, 2 gives MEDIUM, and 1, 0 and -1 all give LOW, so an
            // unreliable status alone does not yield UNRELIABLE.
            Assert.Equal(new[] { HIGH, MEDIUM, LOW, LOW, LOW }, readings.Select(field => field.Accuracy));
        }

        [Fact]
        public void ReadingWithFewerThanThreeValuesIsDropped()
        {
            // Only two values, which should produce no reading, so the single reading expected is
            // the (3, 4, 12) one with EMF 13.
            device.Play(SensorStatus.AccuracyHigh, 3, 4);
            device.Play(SensorStatus.AccuracyHigh, 3, 4, 12);

            Assert.Equal(13, Assert.Single(readings).EMF, 5);
        }

        [Fact]
        public async Task StrongFieldIsUnreliableOnlyAfter15SecondsUnreliable()
        {
            // The values (50, 50, 50) give EMF sqrt(7500), about 86.6, and (40, 40, 39) give
            // sqrt(4721), about 68.7.
            device.Play(SensorStatus.Unreliable, 50, 50, 50);
            // Real time passes here, so this test takes more than 15 seconds.
            await Task.Delay(TimeSpan.FromSeconds(15.5));
            device.Play(SensorStatus.Unreliable, 50, 50, 50);
            device.Play(SensorStatus.Unreliable, 40, 40, 39);
            device.Play(SensorStatus.AccuracyHigh, 50, 50, 50);
            device.Play(SensorStatus.Unreliable, 50, 50, 50);

            // The first unreliable strong reading is LOW and only the one after the wait is
            // UNRELIABLE; the weaker field and the HIGH status in between each lead back to LOW.
            Assert.Equal(new[] { LOW, UNRELIABLE, LOW, HIGH, LOW }, readings.Select(field => field.Accuracy));
        }

        [Fact]
        public void RemovingTheLastHandlerStopsTheSensor()
        {
            // Adding and removing a second handler must leave monitoring on while OnReading is
            // still attached; removing OnReading must then stop it, and a reading played
            // afterwards must reach no one.
            EventHandler<MagneticField> other = (sender, field) => { };
            sensor.ReadingChanged += other;
            sensor.ReadingChanged -= other;
            Assert.True(sensor.IsMonitoring);

            sensor.ReadingChanged -= OnReading;
            device.Play(SensorStatus.AccuracyHigh, 3, 4, 12);

            Assert.False(sensor.IsMonitoring);
            Assert.Empty(readings);
        }
    }

    public class LegacyTests
    {
        readonly ILegacyTestPhotosExportService export = Phone.Resolve<ILegacyTestPhotosExportService>();
        /// <summary>
        /// Under HOME/files, the folder that App.GetFileRoot gives.
        /// </summary>
        static string Archive => Path.Combine(Environment.GetEnvironmentVariable("HOME"), "files", "Legacy", "TestPhotos.zip");
        /// <summary>
        /// Each access builds a new SharedPreferences over
        /// HOME/shared_prefs/&lt;package&gt;_preferences.xml; the stub rereads the file each time,
        /// so values written by the service are seen here.
        /// </summary>
        static ISharedPreferences Preferences => PreferenceManager.GetDefaultSharedPreferences(Application.Context);

        public LegacyTests()
        {
            // Each test starts without an archive, so File.Exists and the archive's entries
            // reflect that test alone.
            if (File.Exists(Archive))
                File.Delete(Archive);
        }

        [Fact]
        public void ExportsKeptRecordingsOnce()
        {
            // The recordings are stored as one JSON string under RecordingsKey, which is where the
            // export service is expected to find them.
            Preferences.Edit().PutString("RecordingsKey", JsonConvert.SerializeObject(new[]
            {
                new Recording { DateTime = new DateTime(2019, 3, 5, 14, 7, 0), Image = new byte[] { 1, 2 }, Faulty = true },
                new Recording { DateTime = new DateTime(2019, 3, 6, 9, 30, 0), Image = new byte[] { 3 } }
            })).Commit();
            Assert.True(export.IsLegacyPhotosAvailable());

            // The first export builds the archive and removes the key. When the key is later set
            // to "[]", the same path comes back and the key is left alone, and the entries checked
            // below are still the first two, so the archive is not rebuilt.
            Assert.Equal(Archive, export.GetLegacyPhotosFilePath());
            Assert.Null(Preferences.GetString("RecordingsKey", null));
            Preferences.Edit().PutString("RecordingsKey", "[]").Commit();
            Assert.Equal(Archive, export.GetLegacyPhotosFilePath());
            Assert.Equal("[]", Preferences.GetString("RecordingsKey", null));

            using var archive = ZipFile.OpenRead(Archive);
            // Entry names are the DateTime as dd-MM-yyyy-HH-mm followed by -faulty or
            // -functioning, taken from the Faulty flag, and then .jpg.
            Assert.Equal(new[] { "05-03-2019-14-07-faulty.jpg", "06-03-2019-09-30-functioning.jpg" }, archive.Entries.Select(e => e.FullName));
            // ReadBytes(10) asks for more than each image holds, so it returns exactly the stored
            // bytes and shows that they are written unchanged.
            Assert.Equal(new[] { new byte[] { 1, 2 }, new byte[] { 3 } }, archive.Entries.Select(e => new BinaryReader(e.Open()).ReadBytes(10)));
        }

        [Fact]
        public void BlankKeptValueGivesEmptyArchive()
        {
            // With no key nothing is available; a blank value counts as available but yields an
            // archive with no entries, and the key is then removed.
            Preferences.Edit().Remove("RecordingsKey").Commit();
            Assert.False(export.IsLegacyPhotosAvailable());

            Preferences.Edit().PutString("RecordingsKey", " ").Commit();
            Assert.True(export.IsLegacyPhotosAvailable());

            using var archive = ZipFile.OpenRead(export.GetLegacyPhotosFilePath());
            Assert.Empty(archive.Entries);
            Assert.Null(Preferences.GetString("RecordingsKey", null));
        }

        [Fact]
        public void UnreadableKeptValueStaysKept()
        {
            // JSON cut off mid-array makes the export return null, write no archive and leave the
            // key as it was.
            Preferences.Edit().PutString("RecordingsKey", "[{").Commit();
            Assert.Null(export.GetLegacyPhotosFilePath());
            Assert.False(File.Exists(Archive));
            Assert.Equal("[{", Preferences.GetString("RecordingsKey", null));
        }
    }
}
