// Stand-in for the file logging package Karambolo.Extensions.Logging.File, which no registry here serves:
// the provider, its processor and its registration, with only what ElraBex.Logging and its callers use.
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Configuration;
using Microsoft.Extensions.Options;

namespace Karambolo.Extensions.Logging.File;

/// <summary>
/// What the provider shares with its processor.
/// </summary>
public class FileLoggerContext
{
    public static FileLoggerContext Default { get; } = new();
}

/// <summary>
/// Writes the entries that the provider hands on.
/// </summary>
public interface IFileLoggerProcessor
{
    /// <param name="entry">One text line, without its line break.</param>
    /// <param name="fileSettings">The file to write to.</param>
    /// <param name="settings">The provider's settings, which hold the file.</param>
    void Write(string entry, ILogFileSettings fileSettings, IFileLoggerSettings settings);
}

/// <summary>
/// Hands each entry that passes the logging filters, as one text line, to its processor for every file of
/// its settings.
/// </summary>
public abstract class FileLoggerProvider : ILoggerProvider
{
    private readonly IOptionsMonitor<FileLoggerOptions> _options;
    private readonly string _optionsName;
    private readonly IFileLoggerProcessor _processor;

    protected FileLoggerProvider(FileLoggerContext context, IOptionsMonitor<FileLoggerOptions> options, string optionsName)
    {
        Context = context;
        _options = options;
        _optionsName = optionsName;
        _processor = CreateProcessor(options.Get(optionsName));
    }

    public FileLoggerContext Context { get; }

    protected abstract IFileLoggerProcessor CreateProcessor(IFileLoggerSettings settings);

    public ILogger CreateLogger(string categoryName)
    {
        return new FileLogger(this, categoryName);
    }

    public void Dispose()
    {
    }

    private void Write(string entry)
    {
        IFileLoggerSettings settings = _options.Get(_optionsName);
        foreach (var file in settings.Files ?? [])
        {
            _processor.Write(entry, file, settings);
        }
    }

    private sealed class FileLogger(FileLoggerProvider provider, string categoryName) : ILogger
    {
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            if (IsEnabled(logLevel))
            {
                provider.Write($"{DateTimeOffset.Now:yyyy-MM-dd HH:mm:ss.fff zzz} [{logLevel}] {categoryName}: {formatter(state, exception)} {exception}".TrimEnd());
            }
        }
    }
}

public static class FileLoggerBuilderExtensions
{
    /// <summary>
    /// Adds the provider, with its options bound from the configuration section Logging:&lt;alias&gt;, the
    /// alias being the provider's ProviderAlias.
    /// </summary>
    public static ILoggingBuilder AddFile<TProvider, TOptions>(this ILoggingBuilder builder)
        where TProvider : FileLoggerProvider
        where TOptions : FileLoggerOptions
    {
        builder.AddConfiguration();
        builder.Services.TryAddSingleton(FileLoggerContext.Default);
        builder.Services.AddSingleton<ILoggerProvider>(services => ActivatorUtilities.CreateInstance<TProvider>(services, Options.DefaultName));
        LoggerProviderOptions.RegisterProviderOptions<TOptions, TProvider>(builder.Services);
        return builder;
    }
}
