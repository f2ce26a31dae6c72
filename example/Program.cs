// Does the Android system's part and no more: starts the app and its main screen, sends the
// arguments as the page's requests, and plays the magnetometer readings of standard input.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Hardware;
using Android.Runtime;
using Autofac;
using DCSInstaller.Mobile.Core;
using MagneticTool.Droid;
using TelvoNix.MagneticTool;
using TelvoNix.MagneticTool.Legacy;
using TelvoNix.MagneticTool.MagnitudeCalculations;

// The constructor is looked up among non-public ones because Application's (IntPtr,
// JniHandleOwnership) constructor is protected; the zero handle stands where the Android runtime
// would pass one, and the base constructor makes this instance Application.Context.
var app = (MainApp)Activator.CreateInstance(typeof(MainApp), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
// Runs in Android's order: the application's OnCreate comes before any activity is started.
app.OnCreate();
// Start takes the orientation from MainActivity's [Activity] attribute, or Unspecified without
// one, then calls OnCreate.
var screen = Activity.Start<MainActivity>();
Console.WriteLine($"{screen.Url} {screen.RequestedOrientation}");

foreach (var url in args)
{
    var answer = await screen.HandleRequest("get", url);
    // A Stream answer is an embedded file, so its text is printed.
    Console.WriteLine(answer is Stream file ? new StreamReader(file).ReadToEnd() : answer ?? "no answer");
}

var photos = App.Container.Resolve<ILegacyTestPhotosExportService>();
if (photos.IsLegacyPhotosAvailable())
    Console.WriteLine(photos.GetLegacyPhotosFilePath());

var sensor = App.Container.Resolve<IMagneticSensorService>();
EventHandler<MagneticField> print = (_, field) => Console.WriteLine($"EMF {field.EMF} {field.Accuracy}");
sensor.ReadingChanged += print;
sensor.Start();
var device = (SensorManager)Application.Context.GetSystemService(Context.SensorService);
string line;
while ((line = Console.ReadLine()) != null)
{
    // Each line holds space-separated floats, with the status last: "3 4 12 3" plays the values 3,
    // 4 and 12 with status 3; a token that is not a number makes float.Parse throw and ends the
    // run.
    var values = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).ToArray();
    if (values.Length > 0)
        device.Play((SensorStatus)values[^1], values[..^1]);
}
// Removing the last handler is expected to stop the sensor, which the printed IsMonitoring shows.
sensor.ReadingChanged -= print;
Console.WriteLine($"monitoring: {sensor.IsMonitoring}");
