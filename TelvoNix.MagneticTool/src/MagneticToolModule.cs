using Autofac;
using TelvoNix.MagneticTool.Legacy;

namespace TelvoNix.MagneticTool
{
    public static class MagneticToolModule
    {
        // The sensor service is one instance, as it counts its listeners.
        public static void Initialize<TExport, TSensor>(ContainerBuilder container)
            where TExport : ILegacyTestPhotosExportService
            where TSensor : IMagneticSensorService
        {
            container.RegisterType<TExport>().As<ILegacyTestPhotosExportService>();
            container.RegisterType<TSensor>().As<IMagneticSensorService>().SingleInstance();
        }
    }
}
