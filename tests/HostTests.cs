/*
 * Starts the library's host from an appsettings.json written into a new temp folder and checks
 * what reaches the rotating file log. The first test checks the startup lines, the feature
 * toggles, a warning sent through LogHelper.Logger, and strings that ResourceHelper gets from a
 * registered IProvideLocalizedStrings. The second writes 100 entries against a 1000-byte size
 * limit and checks rollover for a file's own MaxFiles and the section-level MaxFiles. Each test
 * that reads a log file calls StartHost first, so LogHelper.Logger writes to the files configured
 * there.
 */
using System;
using System.IO;
using System.Linq;
using ElraBex.Helper;
using ElraBex.Interfaces;
using ElraBex.Logging;
using Karambolo.Extensions.Logging.File;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Xunit;

namespace ElraBex.Tests;

public class HostTests
{
    /// <summary>
    /// Starts the library's host as the example does, with the rotating file log configured by the given
    /// RotatingFile section of an appsettings.json in a new folder, which the log files go to.
    /// </summary>
    private static string StartHost(string rotatingFileSection, Action<IServiceCollection> configureServices = null)
    {
        // Each call gets its own folder, so files from earlier tests are never counted. BasePath
        // points here, so relative paths such as "logs/shared.log" land under it.
        var folder = Directory.CreateTempSubdirectory().FullName;
        // With $$, single braces stay literal JSON and {{...}} interpolates. The Console level
        // None keeps console output off. The section is spliced in after BasePath, so it must be
        // one or more JSON properties.
        File.WriteAllText(Path.Combine(folder, "appsettings.json"), $$"""
            { "Logging": { "Console": { "LogLevel": { "Default": "None" } },
                           "RotatingFile": { "BasePath": "{{folder}}", {{rotatingFileSection}} } } }
            """);
        HostHelper.Initialize((_, services) =>
        {
            services.AddLogging(logging => logging.AddFile<RotatingFileLoggerProvider, RotatingFileLoggerOptions>());
            // Runs after the file logger is registered, so a test can add services such as
            // localized strings. Null adds nothing.
            configureServices?.Invoke(services);
        }, folder);
        return folder;
    }

    /// <summary>
    /// Builds its result from its arguments, so each assertion shows which overload ResourceHelper
    /// forwarded to. For example, (typeof(HostTests), "id") gives "HostTests/Resources/id" through
    /// the default resource file.
    /// </summary>
    private sealed class TestStrings : IProvideLocalizedStrings
    {
        public string GetString(string resourceId) => resourceId;
        public string GetString(string resourceFile, string resourceId) => $"{resourceFile}/{resourceId}";
        public string GetString(Type type, string resourceId, string resourceFile = "Resources") => $"{type.Name}/{resourceFile}/{resourceId}";
    }

    [Fact]
    public void Initialize_StartsAHostWhoseLoggerLogsTheFeatureToggles()
    {
        // Dispose on the instance makes the next access to FeatureToggles.Instance read the value
        // just written. That is how the host logs "IgnoreUserSession: true" at startup.
        FeatureToggles.SetRegistryValue(nameof(FeatureToggles.Feature.IgnoreUserSession), "true");
        FeatureToggles.Instance.Dispose();
        var folder = StartHost(""" "Files": [ { "Path": "host.log" } ] """,
            services => services.AddSingleton<IProvideLocalizedStrings, TestStrings>());
        LogHelper.Logger.LogWarning("logged by the test");

        var log = File.ReadAllText(Path.Combine(folder, "host.log"));
        Assert.Contains("Initializing", log);
        Assert.Contains("IgnoreUserSession: true", log);
        // Expected line format: the level in brackets, then the assembly name, then the message.
        Assert.Contains($"[Warning] {LogHelper.AssemblyName}: logged by the test", log);
        Assert.Equal("id", ResourceHelper.GetString("id"));
        Assert.Equal("File/id", ResourceHelper.GetString("File", "id"));
        Assert.Equal("HostTests/Resources/id", ResourceHelper.GetString(typeof(HostTests), "id"));
    }

    [Fact]
    public void RotatingFileLog_KeepsMaxFilesWithTheNewestEntriesInTheCurrentFile()
    {
        // The 1000-byte MaxFileSize applies to both files. own.log overrides MaxFiles with 2,
        // while shared.log takes the section's 3.
        var folder = StartHost("""
            "MaxFileSize": 1000, "MaxFiles": 3,
            "Files": [ { "Path": "own.log", "MaxFiles": 2 }, { "Path": "logs/shared.log" } ]
            """);
        for (var i = 0; i < 100; i++)
        {
            // {Number:000} pads to three digits, so 7 is written as "entry 007". That keeps "entry
            // 099" and "entry 098" from matching any other entry.
            LogHelper.Logger.LogInformation("entry {Number:000}", i);
        }

        // MaxFiles 2 leaves the current file and one rolled file. The "*.log" search is top-level
        // only, so the logs subfolder is excluded. Order() makes the result independent of
        // enumeration order.
        Assert.Equal(["own.1.log", "own.log"], Directory.GetFiles(folder, "*.log").Select(Path.GetFileName).Order());
        Assert.Equal(["shared.1.log", "shared.2.log", "shared.log"],
            Directory.GetFiles(Path.Combine(folder, "logs")).Select(Path.GetFileName).Order());
        // Every file, including those in the subfolder, is non-empty and no larger than
        // MaxFileSize.
        Assert.All(Directory.GetFiles(folder, "*.log", SearchOption.AllDirectories), file => Assert.InRange(new FileInfo(file).Length, 1, 1000));
        var current = File.ReadAllText(Path.Combine(folder, "own.log"));
        Assert.EndsWith($"entry 099{Environment.NewLine}", current);
        // Entry 098 is in either file, depending on where the size limit split them.
        Assert.Contains("entry 098", current + File.ReadAllText(Path.Combine(folder, "own.1.log")));
        // Both files get the same entries and roll at the same size, so their current files match.
        Assert.Equal(File.ReadAllText(Path.Combine(folder, "logs", "shared.log")), current);
    }

    [Fact]
    public void ToEventViewer_WritesTheEntryToStandardError()
    {
        var error = new StringWriter();
        var standardError = Console.Error;
        // Standard error is captured here and restored in finally, so later tests write to the
        // real stream again.
        Console.SetError(error);
        try
        {
            LogHelper.ToEventViewer("device lost");
        }
        finally
        {
            Console.SetError(standardError);
        }

        // The whole captured text must match exactly, including the trailing newline.
        Assert.Equal($".NET Runtime Information 1000: device lost{Environment.NewLine}", error.ToString());
    }

    [Fact]
    public void ToggleMemoryLogging_LogsTheWorkingSetEveryThirtySeconds()
    {
        var folder = StartHost("""  "Files": [ { "Path": "memory.log" } ] """);
        var log = Path.Combine(folder, "memory.log");
        // The second call in finally switches logging off again, so the periodic writes stop
        // before later tests.
        LogHelper.ToggleMemoryLogging();
        try
        {
            // 40 s allows one 30-second interval plus a margin.
            Assert.True(RuntimeHelper.WaitForCondition(() => File.ReadAllText(log).Contains("Memory used:"), timeoutMs: 40000));
        }
        finally
        {
            LogHelper.ToggleMemoryLogging();
        }

        // The first digit must be 1-9, so a zero reading fails, while "52.3 MB" matches.
        Assert.Matches(@"Memory used: [1-9]\d*(\.\d+)? MB", File.ReadAllText(log));
    }
}
