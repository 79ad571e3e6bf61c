// Stand-in for Windows performance counters (System.Diagnostics.PerformanceCounter), which these machines
// lack: only the private working set of a process, read from the process itself.
using System.Linq;

namespace System.Diagnostics;

public sealed class PerformanceCounter : IDisposable
{
    private readonly string _instanceName;

    /// <summary>
    /// Only the Process category's "Working Set - Private" counter exists; any other throws, as a missing
    /// counter does on Windows.
    /// </summary>
    public PerformanceCounter(string categoryName, string counterName, string instanceName)
    {
        if (categoryName != "Process" || counterName != "Working Set - Private")
        {
            throw new InvalidOperationException($"The counter {categoryName}\\{counterName} does not exist.");
        }

        _instanceName = instanceName;
    }

    /// <summary>
    /// The working set of the first process with the instance name, in bytes.
    /// </summary>
    public long RawValue
    {
        get
        {
            using var process = Process.GetProcessesByName(_instanceName).First();
            return process.WorkingSet64;
        }
    }

    public void Dispose()
    {
    }
}
