using System;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Timer = System.Timers.Timer;

namespace ElraBex.Helper;

/// <summary>
///     Little helper class for logging.
/// </summary>
public static class LogHelper
{
    /// <summary>
    ///     The loaded logger instance.
    /// </summary>
    private static ILogger _logger;

    /// <summary>
    ///     The .Net process name from which this code is being executed.
    /// </summary>
    public static string AssemblyName { get; } = Assembly.GetEntryAssembly()?.GetName().Name ?? "Unknown Assembly";

    /// <summary>
    ///     Gets the loaded ILogger instance for the application.
    /// </summary>
    public static ILogger Logger
    {
        get
        {
            // Built lazily from the host, so the first use before HostHelper.Initialize throws
            // InvalidOperationException from AppHost.
            if (_logger == null)
            {
                _logger = HostHelper.AppHost.Services.GetRequiredService<ILoggerFactory>().CreateLogger(AssemblyName);
            }

            return _logger;
        }
    }

    /// <summary>
    ///     Timer used while memory logging is enabled.
    /// </summary>
    private static Timer MemoryLoggingTimer { get; } = CreateMemoryTimer();

    /// <summary>
    /// Disposes the logger associated with the LogHelper.
    /// </summary>
    public static void DisposeLogger()
    {
        // Only the cached reference is dropped; the next Logger access builds a fresh one from the
        // current host.
        _logger = null;
    }

    /// <summary>
    ///     Creates and configures the memory logging timer.
    /// </summary>
    private static Timer CreateMemoryTimer()
    {
        // Interval is in milliseconds: 30000 logs memory every 30 seconds once enabled.
        var timer = new Timer
        {
            Interval = 30000
        };
        timer.Elapsed += MemoryLoggingTimerOnElapsed;
        timer.AutoReset = true;
        return timer;
    }

    /// <summary>
    ///     Toggles memory logging. Starts the periodic timer when off and stops it when on.
    /// </summary>
    public static void ToggleMemoryLogging()
    {
        var timerState = MemoryLoggingTimer.Enabled;
        Logger.LogInformation("Turning {Timer} memory logging", timerState ? "off" : "on");
        // The timer starts disabled, so the first call turns logging on.
        MemoryLoggingTimer.Enabled = !timerState;
    }

    /// <summary>
    ///     Logs the current available and used memory.
    /// </summary>
    private static void MemoryLoggingTimerOnElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        using var mem = new PerformanceCounter("Process", "Working Set - Private", Process.GetCurrentProcess().ProcessName);
        // RawValue is in bytes; dividing by 1024 twice gives MB, so 52428800 logs 50.
        Logger.LogInformation("Memory used: {Memory} MB", (mem.RawValue / 1024.0 / 1024.0));
    }

    /// <summary>
    /// Logs a message to Windows Event Viewer.
    /// </summary>
    /// <param name="message">The message to log.</param>
    public static void ToEventViewer(string message)
    {
        // Uses the existing ".NET Runtime" source, so no event source needs to be registered;
        // event id 1000.
        EventLog.WriteEntry(".NET Runtime", message, EventLogEntryType.Information, 1000);
    }

    /// <summary>
    /// Creates a mock logger and sets it as the global logger.
    /// </summary>
    public static void UseMockLogger()
    {
        _logger = new MockLogger();
    }

    /// <summary>
    /// Discards every log entry; useful where no host exists, for example in tests.
    /// </summary>
    private sealed class MockLogger : ILogger
    {
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {

        }

        public bool IsEnabled(LogLevel logLevel) => true;

        public IDisposable BeginScope<TState>(TState state)
        {
            return null;
        }
    }
}
