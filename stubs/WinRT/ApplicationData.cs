// Stand-in for the Windows Runtime's Windows.Storage.ApplicationData, which these machines lack: the
// settings of a packaged app, kept in memory, and its local folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace Windows.Storage;

public sealed class ApplicationData
{
    public static ApplicationData Current { get; } = new();

    public ApplicationDataContainer LocalSettings { get; } = new();

    /// <summary>
    /// The package's own folder under the user's local application data, named after PACKAGE_FULL_NAME.
    /// </summary>
    public StorageFolder LocalFolder { get; } = new(Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "Packages",
        Environment.GetEnvironmentVariable("PACKAGE_FULL_NAME") ?? AppDomain.CurrentDomain.FriendlyName,
        "LocalState"));
}

public sealed class ApplicationDataContainer
{
    public IDictionary<string, object> Values { get; } = new Dictionary<string, object>();
}

public sealed class StorageFolder(string path)
{
    public string Path { get; } = path;
}
