/*
 * Starts the app with the given configuration. A callback adds the platform's registrations to the
 * Autofac container, and the module and handler assemblies are passed along.
 */
using System.Reflection;
using Autofac;
using DCSInstaller.Mobile.Core;
using TelvoNix.MagneticTool;

namespace MagneticTool
{
  public static class AppInitializer
  {
    public static void Initialize<Host, PlatformInitializer>(AppConfig configs)
        where Host : IHost
        where PlatformInitializer : IModuleInitializer, new()
    {
      void injector(ContainerBuilder container)
      {
        // The new() constraint lets the callback build a fresh platform initializer each time it
        // runs.
        new PlatformInitializer().Initialize(container);
      }
      App.Initialize<Host>(configs, injector, new Assembly[] { typeof(MagneticToolModule).Assembly, typeof(AppHttpHandler).Assembly });
    }
  }
}
