// Stand-in for Android (Mono.Android), which runs only on a device: Android.App.
using System;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public class Application : Context
    {
        public static Context Context { get; private set; }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
            Context = this;
        }

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Context
    {
        public ScreenOrientation RequestedOrientation { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        // The system's way to show an activity: with the orientation that its [Activity] declares.
        public static T Start<T>(Bundle savedInstanceState = null) where T : Activity, new()
        {
            // Android has no such method: there an activity is started through an Intent and also
            // gets OnStart and OnResume, while this stub builds it directly and calls only
            // OnCreate.
            var activity = new T { RequestedOrientation = typeof(T).GetCustomAttribute<ActivityAttribute>()?.ScreenOrientation ?? ScreenOrientation.Unspecified };
            activity.OnCreate(savedInstanceState);
            return activity;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public bool HardwareAccelerated { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }

        public bool UsesCleartextTraffic { get; set; }
    }
}
