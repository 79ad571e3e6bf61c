// Stand-in for the file logging package Karambolo.Extensions.Logging.File, which no registry here serves:
// the settings of the log files, with only what ElraBex.Logging calls.
namespace Karambolo.Extensions.Logging.File;

/// <summary>
/// One log file.
/// </summary>
public interface ILogFileSettings
{
    /// <summary>
    /// Relative to the provider's BasePath.
    /// </summary>
    string? Path { get; }

    /// <summary>
    /// Overrides the provider's MaxFileSize.
    /// </summary>
    long? MaxFileSize { get; }
}

/// <summary>
/// The settings of a file logger provider.
/// </summary>
public interface IFileLoggerSettings
{
    /// <summary>
    /// The folder of the log files.
    /// </summary>
    string? BasePath { get; }

    ILogFileSettings[]? Files { get; }

    long? MaxFileSize { get; }
}

public class LogFileOptions : ILogFileSettings
{
    public LogFileOptions()
    {
    }

    public LogFileOptions(LogFileOptions other)
    {
        Path = other.Path;
        MaxFileSize = other.MaxFileSize;
    }

    public string? Path { get; set; }
    public long? MaxFileSize { get; set; }
}

public class FileLoggerOptions : IFileLoggerSettings
{
    public FileLoggerOptions()
    {
    }

    public FileLoggerOptions(FileLoggerOptions other)
    {
        BasePath = other.BasePath;
        Files = other.Files;
        MaxFileSize = other.MaxFileSize;
    }

    public string? BasePath { get; set; }
    public LogFileOptions[]? Files { get; set; }
    ILogFileSettings[]? IFileLoggerSettings.Files => Files;
    public long? MaxFileSize { get; set; }
}
