// Replacement for the maker's mobile core (served by no registry): the app, its config and container.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autofac;
using DCSInstaller.Mobile.Core.Handlers;

namespace DCSInstaller.Mobile.Core
{
    public class AppConfig
    {
        public string DcsInstallerWebAppBaseUrl { get; set; }

        public string DcsInstallerApiHost { get; set; }

        public string DcsInstallerInstabugToken { get; set; }
    }

    public interface IHost
    {
    }

    public interface IModuleInitializer
    {
        void Initialize(ContainerBuilder container);
    }

    public static class App
    {
        public static AppConfig Config { get; private set; }

        // The host, what the injector registers, and the [Handler] classes keyed by scheme and scope.
        public static IContainer Container { get; private set; }

        public static Action<Func<object>> OnDebugOutput { get; set; }

        public static void Initialize<Host>(AppConfig config, Action<ContainerBuilder> injector, Assembly[] assemblies) where Host : IHost
        {
            Config = config;
            var builder = new ContainerBuilder();
            builder.RegisterType(typeof(Host)).As<IHost>().SingleInstance();
            injector(builder);
            foreach (var type in assemblies.SelectMany(assembly => assembly.GetTypes()))
            {
                var handler = type.GetCustomAttribute<HandlerAttribute>();
                if (handler != null)
                    builder.RegisterType(type).Keyed<object>(handler.Scheme + "://" + handler.Scope);
            }
            Container = builder.Build();
        }

        internal static void Debug(Func<object> message) => OnDebugOutput?.Invoke(message);

        public static string GetFileRoot() => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "files");

        public static void LogError(string message) => Console.Error.WriteLine(message);
    }
}

namespace DCSInstaller.Mobile.Core.Helpers
{
    public static class IOHelper
    {
        public static void CreateDirectoryIfNotExists(string path) => Directory.CreateDirectory(path);
    }
}
