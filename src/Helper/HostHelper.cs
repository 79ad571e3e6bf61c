using System;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ElraBex.Helper;

/// <summary>
///     Helper static class to assist with dependency injection.
/// </summary>
public static class HostHelper
{
    /// <summary>
    ///     Default host for the application.
    /// </summary>
    private static IHost _appHost;

    /// <summary>
    ///     Property to access the host instance.
    /// </summary>
    public static IHost AppHost =>
        _appHost ?? throw new InvalidOperationException("App Host must be initialized in App.xaml.cs");

    /// <summary>
    ///     Method to initialize the global host instance.
    /// </summary>
    /// <param name="configureServicesDelegate">Delegate to configure the services in the host.</param>
    /// <param name="contentRoot">Working directory for the app.</param>
    public static void Initialize(Action<HostBuilderContext, IServiceCollection> configureServicesDelegate, string contentRoot = null)
    {
        // A repeat call disposes the previous host and drops the cached logger before building a
        // new one, so the logger is then built from the new host.
        _appHost?.Dispose();
        LogHelper.DisposeLogger();
        var builder = Host.CreateDefaultBuilder();
        if (contentRoot != null)
        {
            builder.UseContentRoot(contentRoot);
        }
        _appHost = builder.ConfigureServices(configureServicesDelegate).Build();

        // The host is started synchronously, so this call blocks until startup completes.
        AppHost.StartAsync().Wait();

        // The entry assembly can be null, for example under some test runners, so the executing
        // assembly is used as a fallback.
        var assemblyName = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).FullName;
        var osVersion = Environment.OSVersion.VersionString;
        LogHelper.Logger.LogInformation("Initializing {FullName}, OSVersion={osVersion}", assemblyName, osVersion);
        FeatureToggles.LogFeatureToggles(LogHelper.Logger);
    }
}
