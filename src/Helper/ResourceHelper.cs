using System;
using ElraBex.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace ElraBex.Helper;

/// <summary>
/// Helper class for accessing and providing localized string resources in the application.
/// </summary>
public static class ResourceHelper
{
    /// <summary>
    /// The instance of the <see cref="IProvideLocalizedStrings"/> interface.
    /// </summary>
    private static IProvideLocalizedStrings _provider;

    /// <summary>
    /// Gets the instance of the localization provider.
    /// </summary>
    private static IProvideLocalizedStrings LocalizationProvider
    {
        // The provider is resolved once from the host and cached; it is not refreshed if the host
        // is initialized again.
        get
        {
            _provider ??= HostHelper.AppHost.Services.GetRequiredService<IProvideLocalizedStrings>();
            return _provider;
        }
    }

    /// <summary>
    ///     Returns a localized string from a resource
    /// </summary>
    /// <param name="resourceId">The string of the resource you want to retrieve from the default resourcefile</param>
    public static string GetString(string resourceId)
    {
        return LocalizationProvider.GetString(resourceId);
    }

    /// <summary>
    ///     Returns a localized string from a resource
    /// </summary>
    /// <param name="resourceFile">The resource file to retrieve the value from.</param>
    /// <param name="resourceId">The string of the resource you want to retrieve from the default resourcefile</param>
    public static string GetString(string resourceFile, string resourceId)
    {
        return LocalizationProvider.GetString(resourceFile, resourceId);
    }

    /// <summary>
    ///     Returns a localized string for the specified type
    /// </summary>
    /// <param name="type">The type to get the resource for.</param>
    /// <param name="resourceId">The key of the string to get.</param>
    public static string GetString(Type type, string resourceId, string resourceFile = "Resources")
    {
        // When no file is named, the lookup uses the "Resources" file.
        return LocalizationProvider.GetString(type, resourceId, resourceFile);
    }
}
