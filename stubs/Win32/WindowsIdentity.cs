// Stand-in for Windows accounts (System.Security.Principal.WindowsIdentity and WindowsPrincipal), which
// these machines lack: the Administrator role is held when the process runs with root rights.

namespace System.Security.Principal;

public enum WindowsBuiltInRole
{
    Administrator = 544
}

/// <summary>
/// The account that runs the process.
/// </summary>
public sealed class WindowsIdentity
{
    private WindowsIdentity()
    {
    }

    public static WindowsIdentity GetCurrent()
    {
        return new WindowsIdentity();
    }
}

/// <summary>
/// The roles of an account; the account is always the process's own.
/// </summary>
public sealed class WindowsPrincipal
{
    public WindowsPrincipal(WindowsIdentity identity)
    {
    }

    public bool IsInRole(WindowsBuiltInRole role)
    {
        return role == WindowsBuiltInRole.Administrator && Environment.IsPrivilegedProcess;
    }
}
