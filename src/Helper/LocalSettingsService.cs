using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ElraBex.Interfaces;
using ElraBex.Models;
using Microsoft.Extensions.Options;
using Windows.Storage;

namespace ElraBex.Helper;

/// <summary>
///     Represents a service for managing local settings.
/// </summary>
public class LocalSettingsService(IFileService fileService, IOptions<LocalSettingsOptions> options) :
    ILocalSettingsService
{
    /// <summary>
    ///     The default local settings file name.
    /// </summary>
    private const string DEFAULT_LOCAL_SETTINGS_FILE = "LocalSettings.json";

    /// <summary>
    ///     The local application data folder path.
    /// </summary>
    private readonly string _applicationDataFolder = GetLocalAppDataPath();

    /// <summary>
    ///     Represents an interface for performing file-related operations.
    /// </summary>
    private readonly IFileService _fileService = fileService;

    /// <summary>
    ///     Represents the file name for local settings.
    /// </summary>
    private readonly string _localSettingsFile = options.Value.LocalSettingsFile ?? DEFAULT_LOCAL_SETTINGS_FILE;

    /// <summary>
    /// Flag to track if settings have been initialized.
    /// </summary>
    private bool _isInitialized;

    /// <summary>
    /// Raw key/value pairs containing all settings.
    /// </summary>
    private IDictionary<string, object> _settings = new Dictionary<string, object>();

    /// <summary>  
    /// Reads a setting asynchronously.  
    /// </summary>  
    /// <typeparam name="T">The type of the setting value.</typeparam>  
    /// <param name="key">The key of the setting.</param>  
    /// <returns>The task that represents the asynchronous operation. The task result contains the setting value.  
    /// If the setting is not found, the default value of the type T is returned.  
    /// If the running environment is MSIX, the setting value is retrieved from the local settings in the application data.  
    /// If the running environment is not MSIX, the setting value is retrieved from the settings dictionary.  
    /// </returns>  
    public async Task<T> ReadSettingAsync<T>(string key)
    {
        // Packaged apps keep values in ApplicationData settings; unpackaged apps use a JSON file
        // loaded once into _settings.
        if (RuntimeHelper.IsMsix)
        {
            if (ApplicationData.Current.LocalSettings.Values.TryGetValue(key, out var obj))
            {
                // Every value is stored as a JSON string, so it is deserialized again into T here.
                return await JsonHelper.ToObjectAsync<T>((string)obj);
            }
        }
        else
        {
            await InitializeAsync();
            // After a file round trip the dictionary values are still the JSON strings written by
            // SaveSettingAsync, which makes the string cast hold.
            if (_settings.TryGetValue(key, out var obj))
            {
                return await JsonHelper.ToObjectAsync<T>((string)obj);
            }
        }

        return default;
    }

    /// <summary>
    ///     Saves a setting asynchronously.
    /// </summary>
    /// <typeparam name="T">The type of the setting value.</typeparam>
    /// <param name="key">The key of the setting.</param>
    /// <param name="value">The value of the setting.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task SaveSettingAsync<T>(string key, T value)
    {
        if (RuntimeHelper.IsMsix)
        {
            ApplicationData.Current.LocalSettings.Values[key] = await JsonHelper.StringifyAsync(value);
        }
        else
        {
            await InitializeAsync();

            // The value is stringified before storing, so the whole file becomes a map of key to
            // JSON text, and the full map is rewritten on each save.
            _settings[key] = await JsonHelper.StringifyAsync(value);

            await Task.Run(() => _fileService.Save(_applicationDataFolder, _localSettingsFile, _settings));
        }
    }

    /// <summary>
    ///     Retrieves the local application data path.
    /// </summary>
    /// <returns>The local application data path.</returns>
    public static string GetLocalAppDataPath()
    {
        var rootPath = RuntimeHelper.IsMsix
            ? ApplicationData.Current.LocalFolder.Path :
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
        
        // The folder name depends on LogHelper.AssemblyName, so a renamed entry assembly looks in
        // a new folder and will not see earlier settings.
        return Path.Combine(rootPath, "MitaRix", LogHelper.AssemblyName);
    }

    /// <summary>  
    /// Asynchronously initializes the _settings dictionary by reading the settings from the local storage.  
    /// </summary>  
    /// <returns>  
    /// A task that represents the asynchronous operation.  
    /// </returns>  
    private async Task InitializeAsync()
    {
        // A missing file gives an empty dictionary, and the file is only read once per service
        // instance, so later external edits are not seen.
        if (!_isInitialized)
        {
            var dict = await Task.Run(() => _fileService.Read<IDictionary<string, object>>(_applicationDataFolder, _localSettingsFile));
            _settings = (dict != null) ? dict : new Dictionary<string, object>();

            _isInitialized = true;
        }
    }
}
