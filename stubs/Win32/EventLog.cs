// Stand-in for the Windows event log (System.Diagnostics.EventLog), which these machines lack: an entry
// is written as one line to standard error.

namespace System.Diagnostics;

public enum EventLogEntryType
{
    Information = 4
}

public static class EventLog
{
    public static void WriteEntry(string source, string message, EventLogEntryType type, int eventID)
    {
        Console.Error.WriteLine($"{source} {type} {eventID}: {message}");
    }
}
