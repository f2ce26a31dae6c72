/*
 * Sets up the app process at startup by reading three string resources into one AppConfig. It
 * passes that config first to AndroidHost, then to AppInitializer along with a module initializer
 * type, and finally installs a debug-output hook. Current holds the instance the runtime creates.
 */
using System;
using Android.Runtime;
using Android.App;
using DCSInstaller.Mobile.Core;
using DCSInstaller.Mobile.Core.Droid;

namespace MagneticTool.Droid
{

    [Application(Debuggable = false, UsesCleartextTraffic = false)]
    public class MainApp : Application
    {
        public static MainApp Current;

        protected MainApp(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Current = this;
        }

        public override void OnCreate()
        {
            base.OnCreate();

            var config = new AppConfig
            {
                DcsInstallerWebAppBaseUrl = GetString(Resource.String.DCSInstallerWebAppBaseUrl),
                DcsInstallerApiHost = GetString(Resource.String.DCSInstallerApiHost),
                DcsInstallerInstabugToken = GetString(Resource.String.DCSInstallerInstabugToken)
            };

            AndroidHost.Initialize(this, config);
            AppInitializer.Initialize<AndroidHost, TelvoNix.MagneticTool.Droid.MagneticToolModuleInitializer>(config);

            App.OnDebugOutput = DebugOutput;
        }

        /// <summary>
        /// Takes a deferred value factory and never invokes it, so any debug output sent here is
        /// discarded.
        /// </summary>
        public static void DebugOutput(Func<object> action)
        {
        }
    }
}
