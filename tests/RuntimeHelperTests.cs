/*
 * Checks RuntimeHelper's process lookups, polling wait, command output, collection disposal and
 * admin check. It then checks IsMsix and where LocalSettingsService stores settings with and
 * without a package identity. The identity is set through libc setenv and removed in finally, so
 * later tests see an unpackaged process.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using ElraBex.Helper;
using ElraBex.Models;
using Microsoft.Extensions.Options;
using Windows.Storage;
using Xunit;

namespace ElraBex.Tests;

public class RuntimeHelperTests
{
    [Fact]
    public void GetExeNameForProcess_NamesSystemSoundsTheProcessOrUnknown()
    {
        // Pid 0 is named "SystemSounds", and a live pid gives its process name plus ".exe". A pid
        // no process holds, with int.MaxValue assumed free, gives "<Unknown>".
        Assert.Equal("SystemSounds", RuntimeHelper.GetExeNameForProcess(0));
        Assert.Equal(Process.GetCurrentProcess().ProcessName + ".exe", RuntimeHelper.GetExeNameForProcess((uint)Environment.ProcessId));
        Assert.Equal("<Unknown>", RuntimeHelper.GetExeNameForProcess(int.MaxValue));
    }

    [Fact]
    public void IsPidValid_KnowsTheRunningProcesses()
    {
        Assert.True(RuntimeHelper.IsPidValid((uint)Environment.ProcessId));
        Assert.False(RuntimeHelper.IsPidValid(int.MaxValue));
    }

    [Fact]
    public void WaitForCondition_TellsWhetherTheConditionWasMetInTime()
    {
        var watch = Stopwatch.StartNew();
        var iterations = 0;
        // Arguments are the condition, a callback run on iterations, a 5000 ms timeout and a 10 ms
        // sleep. The condition turns true after about 100 ms, so the callback has counted several
        // iterations by then.
        Assert.True(RuntimeHelper.WaitForCondition(() => watch.ElapsedMilliseconds > 100, _ => iterations++, 5000, 10));
        Assert.True(iterations > 0);
        // A condition that never holds returns false once the 100 ms timeout passes.
        Assert.False(RuntimeHelper.WaitForCondition(() => false, timeoutMs: 100, sleepMsPerIteration: 10));
    }

    [Fact]
    public void GetStdOutFromExe_ReturnsTheOutputOfTheProgram()
    {
        // "a b" is passed as one argument. The output comes back unchanged, including echo's
        // trailing "\n".
        Assert.Equal("a b c\n", RuntimeHelper.GetStdOutFromExe(Path.GetTempPath(), "echo", ["a b", "c"]));
    }

    [Fact]
    public void DisposeAndClear_DisposesEveryItem()
    {
        var stream = new MemoryStream();
        var items = new Collection<MemoryStream> { stream, new MemoryStream() };
        // Every item is disposed and the collection emptied. A disposed MemoryStream reports
        // CanRead false.
        items.DisposeAndClear();
        Assert.Empty(items);
        Assert.False(stream.CanRead);
    }

    [Fact]
    public void IsAdmin_HoldsForRootOnly()
    {
        Assert.Equal(Environment.UserName == "root", RuntimeHelper.IsAdmin());
    }

    // The stand-in kernel32 reads the process's native environment, which Environment.SetEnvironmentVariable leaves alone here.
    [DllImport("libc", EntryPoint = "setenv")]
    private static extern int SetEnv(string name, string value, int overwrite);

    [DllImport("libc", EntryPoint = "unsetenv")]
    private static extern int UnsetEnv(string name);

    [Fact]
    public async Task IsMsix_FollowsThePackageIdentity_AndSettingsGoWhereItSays()
    {
        // A GUID file name keeps each run's settings file separate.
        var options = Options.Create(new LocalSettingsOptions { LocalSettingsFile = $"{Guid.NewGuid()}.json" });
        Assert.False(RuntimeHelper.IsMsix);
        // Unpackaged, the setting goes to a JSON file under GetLocalAppDataPath, which is deleted
        // after the check.
        await new LocalSettingsService(new FileService(), options).SaveSettingAsync("volume", 42);
        Assert.Equal(42, await new LocalSettingsService(new FileService(), options).ReadSettingAsync<int>("volume"));
        File.Delete(Path.Combine(LocalSettingsService.GetLocalAppDataPath(), options.Value.LocalSettingsFile));

        // The final 1 makes setenv overwrite any existing value.
        SetEnv("PACKAGE_FULL_NAME", "Example.Package_1.0.0.0_x64__abc", 1);
        try
        {
            Assert.True(RuntimeHelper.IsMsix);
            await new LocalSettingsService(new FileService(), options).SaveSettingAsync("mode", "packaged");
            // Packaged, the value is stored JSON-serialized in ApplicationData local settings, so
            // "packaged" becomes "\"packaged\"", and no file is written.
            Assert.Equal("\"packaged\"", ApplicationData.Current.LocalSettings.Values["mode"]);
            Assert.Equal("packaged", await new LocalSettingsService(new FileService(), options).ReadSettingAsync<string>("mode"));
            Assert.False(File.Exists(Path.Combine(LocalSettingsService.GetLocalAppDataPath(), options.Value.LocalSettingsFile)));
        }
        finally
        {
            UnsetEnv("PACKAGE_FULL_NAME");
        }
    }
}
