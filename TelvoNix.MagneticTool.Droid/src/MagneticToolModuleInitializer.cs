/*
 * Registers the Android legacy photo export service and the magnetometer service through
 * MagneticToolModule when the app's modules are built on the Autofac container.
 */
using Autofac;
using DCSInstaller.Mobile.Core;
using TelvoNix.MagneticTool.Droid.Legacy;

namespace TelvoNix.MagneticTool.Droid
{
    public class MagneticToolModuleInitializer : IModuleInitializer
    {
        public void Initialize(ContainerBuilder container)
        {
            MagneticToolModule.Initialize<LegacyTestPhotosExportService, MagneticSensorService>(container);
        }
    }
}
