// Stand-in for the access rights of a registry key (System.Security.AccessControl.RegistryRights), which
// come with the Windows registry that these machines lack.

namespace System.Security.AccessControl;

[Flags]
public enum RegistryRights
{
    QueryValues = 1,
    SetValue = 2
}
