/*
 * Launcher screen built on MainWebActivity; it may loosen its orientation lock from a resource
 * flag before base creation runs.
 */
using Android.App;
using Android.OS;
using Android.Content;
using Android.Content.PM;
using DCSInstaller.Mobile.Core.Droid;
using DCSInstaller.Mobile.Core.Droid.WebActivity;


namespace MagneticTool.Droid
{
    /// <summary>
    /// Rotation and screen-size changes are declared here, so Android does not recreate the
    /// activity for them.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme.Splash", MainLauncher = true, NoHistory = false, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = (ConfigChanges.Orientation | ConfigChanges.ScreenSize), HardwareAccelerated = true)]
    public class MainActivity : MainWebActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            //let the sensor choose screen orientation based on resource definition
            if (!Resources.GetBoolean(Resource.Boolean.IsLandscape))
                RequestedOrientation = ScreenOrientation.FullSensor;

            base.OnCreate(savedInstanceState);
        }
    }
}
