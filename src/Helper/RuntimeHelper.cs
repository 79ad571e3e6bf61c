using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;

namespace ElraBex.Helper;

/// <summary>
///     Helper class for information about the runtime environment.
/// </summary>
public static class RuntimeHelper
{
    /// <summary>
    ///     The active PIDs that WASAPI has reported.
    /// </summary>
    private static HashSet<uint> ActivePids { get; } = [];

    /// <summary>
    ///     The tolerance time when checking if a pid is active.
    /// </summary>
    private const int PID_REFRESH_INTERVAL = 1;

    /// <summary>
    ///     [P/Invoke] Import the GetCurrentPackageFullName Win32 API so that we can detect if the app is running
    ///     as an MSIX package or we've just been bundled as a self-contained executable.
    /// </summary>
    /// <see href="https://learn.microsoft.com/en-us/windows/win32/api/appmodel/nf-appmodel-getcurrentpackagefullname" />
    /// <see href="https://social.msdn.microsoft.com/Forums/vstudio/en-US/62242dd1-1787-44f7-b9b6-c72865eb08b8" />
    /// <remarks>https://pinvoke.net/default.aspx/kernel32/GetCurrentPackageFullName.html</remarks>
    [DllImport("kernel32.dll", EntryPoint = "GetCurrentPackageFullName", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, System.Text.StringBuilder packageFullName);

    /// <summary>
    /// Last time the PID list has been refreshed.
    /// </summary>
    private static DateTime? LastPidRefresh { get; set; }

    /// <summary>
    /// Indicates whether the app is running as an MSIX package or has been bundled as a self-contained executable.
    /// </summary>
    public static bool IsMsix
    {
        get
        {
            var length = 0;
            // The P/Invoke is called again on every read. With a zero length and no buffer, any
            // result other than APPMODEL_ERROR_NO_PACKAGE (15700) means a package identity exists,
            // including the buffer-too-small result.
            return GetCurrentPackageFullName(ref length, null) != 15700;
        }
    }

    /// <summary>
    /// Gets the name of the executable with the given process ID.
    /// </summary>
    /// <param name="pid">The process ID of the executable.</param>
    /// <returns>The name of the executable with the given process ID.</returns>
    public static string GetExeNameForProcess(uint pid)
    {
        if (pid == 0)
        {
            // Process id 0 is shown under the fixed name used for system sounds.
            return "SystemSounds";
        }

        try
        {
            // Throws if the process has exited or cannot be opened; that case is logged and
            // "<Unknown>" is returned.
            using var proc = Process.GetProcessById((int)pid);
            return proc.ProcessName + ".exe";
        }
        catch (Exception ex)
        {
            LogHelper.Logger.LogError("Could not get exe name for pid {Pid}: {Exception}", pid, ex.ToString());
        }
        return "<Unknown>";
    }

    /// <summary>
    /// Each item is disposed before the collection is cleared; if one Dispose throws, the
    /// collection is left uncleared.
    /// </summary>
    public static void DisposeAndClear<T>(this Collection<T> items)
        where T : IDisposable
    {
        foreach (var item in items)
        {
            item.Dispose();
        }
        items.Clear();
    }

    /// <summary>
    /// Checks if a given process ID is valid, refreshing the list of active pids if necessary.
    /// </summary>
    /// <param name="pid">The process ID to check.</param>
    /// <returns>True if the process ID is valid, false otherwise.</returns>
    public static bool IsPidValid(uint pid)
    {
        var now = DateTime.Now;

        // The set is locked so concurrent callers never see it half rebuilt.
        lock (ActivePids)
        {
            try
            {
                // A process snapshot is taken at most once per second, so a process started within
                // that second may be reported invalid.
                if (!LastPidRefresh.HasValue || LastPidRefresh.Value.AddSeconds(PID_REFRESH_INTERVAL) < now)
                {
                    LastPidRefresh = now;
                    ActivePids.Clear();

                    foreach (var process in Process.GetProcesses())
                    {
                        ActivePids.Add((uint)process.Id);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.LogError("Exception while updating active PIDs: {ex}", ex.ToString());
            }
            return ActivePids.Contains(pid);
        }
    }

    /// <summary>
    /// Determines whether the current user has administrative privileges.
    /// </summary>
    /// <returns>True if the user has administrative privileges, false otherwise.</returns>
    public static bool IsAdmin()
    {
        var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
        var principal = new System.Security.Principal.WindowsPrincipal(identity);
        return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
    }

    /// <summary>
    /// Waits for a certain condition to be met, or a certain amount of time to pass.
    /// </summary>
    /// <param name="condition">The condition to wait for.</param>
    /// <param name="timeoutMs">The amount of time to wait in milliseconds.</param>
    /// <param name="sleepMsPerIteration">The amount of time to sleep for each iteration of the loop.</param>
    /// <returns>True if the condition was met before the timeout, false otherwise.</returns>
    public static bool WaitForCondition(Func<bool> condition, Action<Stopwatch> runWhileWaiting = null, int timeoutMs = 10000, int sleepMsPerIteration = 100)
    {
        var watch = new Stopwatch();
        watch.Start();

        bool met;
        while (!(met = condition()) && watch.ElapsedMilliseconds < timeoutMs)
        {
            // Run this action each iteration
            runWhileWaiting?.Invoke(watch);

            // Sleep a little between evaluations.
            System.Threading.Tasks.Task.Delay(sleepMsPerIteration).Wait();
        }

        // Success is judged by the last evaluation of the condition, not by elapsed time.
        return met;
    }

    /// <summary>
    /// Configures the current application to run as an administrator.
    /// </summary>
    /// <param name="mainAssembly">The assembly from which to get the location of the executable.</param>
    public static void RestartAsAdmin(Assembly mainAssembly)
    {
        var location = mainAssembly.Location;
        // Under .NET the assembly is often a .dll next to an apphost .exe, which is started in its
        // place.
        if (location.EndsWith(".dll", StringComparison.InvariantCultureIgnoreCase))
        {
            location = location.Replace(".dll", ".exe", StringComparison.InvariantCultureIgnoreCase);
        }

        // The "runas" verb with shell execute shows the UAC prompt; declining makes Process.Start
        // throw Win32Exception. The current process is not closed here.
        var info = new ProcessStartInfo
        {
            FileName = location,
            Verb = "runas",
            UseShellExecute = true
        };
        Process.Start(info);
    }

    /// <summary>
    /// Runs an executable and returns the standard output.
    /// </summary>
    /// <param name="directory">The directory containing the executable.</param>
    /// <param name="exe">The name of the executable to run.</param>
    /// <param name="arguments">The arguments to pass to the executable.</param>
    /// <returns>The standard output of the executable.</returns>
    public static string GetStdOutFromExe(string directory, string exe, string[] arguments = null)
    {
        var p = new Process();
        p.StartInfo.FileName = exe;
        p.StartInfo.WorkingDirectory = directory;
        p.StartInfo.UseShellExecute = false;
        p.StartInfo.RedirectStandardOutput = true;
        p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

        if (arguments != null)
        {
            foreach (var arg in arguments)
            {
                p.StartInfo.ArgumentList.Add(arg);
            }
        }

        // Arguments are passed one by one through ArgumentList, so no manual quoting is needed.
        LogHelper.Logger.LogInformation("Launching {exe} with args: {args}", exe, arguments != null ? string.Join("\n", arguments) : "No args");

        p.Start();
        var o = p.StandardOutput;
        // Output is read to the end before waiting, since waiting first can deadlock once the
        // child fills the pipe buffer.
        var output = o.ReadToEnd();
        o.Close();
        o.Dispose();

        p.WaitForExit();
        LogHelper.Logger.LogInformation("Completed waiting for process to exit! HasExited: {status}", p.HasExited);
        p.Close();
        p.Dispose();
        return output;
    }
}
