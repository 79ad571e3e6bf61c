// Stand-in for the Windows registry (Microsoft.Win32.Registry), which these machines lack: an in-memory
// tree that lasts as long as the process, with only the members that the library calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;

namespace Microsoft.Win32;

/// <summary>
/// The predefined root keys.
/// </summary>
public static class Registry
{
    public static readonly RegistryKey ClassesRoot = new("HKEY_CLASSES_ROOT");
    public static readonly RegistryKey Users = new("HKEY_USERS");
    public static readonly RegistryKey CurrentConfig = new("HKEY_CURRENT_CONFIG");
    public static readonly RegistryKey LocalMachine = new("HKEY_LOCAL_MACHINE");
    public static readonly RegistryKey CurrentUser = new("HKEY_CURRENT_USER");
}

public enum RegistryKeyPermissionCheck
{
    Default,
    ReadSubTree,
    ReadWriteSubTree
}

/// <summary>
/// A handle to one key of the tree. Key and value names ignore case, as on Windows.
/// </summary>
public sealed class RegistryKey : IDisposable
{
    private readonly Node _node;
    private readonly string _name;
    private readonly bool _writable;

    internal RegistryKey(string rootName) : this(rootName, new Node(), true)
    {
    }

    private RegistryKey(string name, Node node, bool writable)
    {
        _name = name;
        _node = node;
        _writable = writable;
    }

    /// <summary>
    /// Opens a key for reading; null when it is missing.
    /// </summary>
    public RegistryKey? OpenSubKey(string name)
    {
        var node = Find(name, create: false);
        return node == null ? null : new RegistryKey(PathOf(name), node, false);
    }

    /// <summary>
    /// Opens a key that is writable when both the check and the rights allow it; null when it is missing.
    /// </summary>
    public RegistryKey? OpenSubKey(string name, RegistryKeyPermissionCheck permissionCheck, RegistryRights rights)
    {
        var node = Find(name, create: false);
        var writable = permissionCheck == RegistryKeyPermissionCheck.ReadWriteSubTree && rights.HasFlag(RegistryRights.SetValue);
        return node == null ? null : new RegistryKey(PathOf(name), node, writable);
    }

    /// <summary>
    /// Creates the key and any missing keys on its path, or opens it where it exists.
    /// </summary>
    public RegistryKey CreateSubKey(string subkey, bool writable)
    {
        CheckWritable();
        return new RegistryKey(PathOf(subkey), Find(subkey, create: true)!, writable);
    }

    /// <summary>
    /// As <see cref="CreateSubKey(string, bool)"/>; only ReadSubTree gives a read-only handle.
    /// </summary>
    public RegistryKey CreateSubKey(string subkey, RegistryKeyPermissionCheck permissionCheck)
    {
        return CreateSubKey(subkey, permissionCheck != RegistryKeyPermissionCheck.ReadSubTree);
    }

    public object? GetValue(string? name)
    {
        return GetValue(name, null);
    }

    public object? GetValue(string? name, object? defaultValue)
    {
        return _node.Values.GetValueOrDefault(name ?? "", defaultValue);
    }

    public string[] GetValueNames()
    {
        return _node.Values.Keys.ToArray();
    }

    /// <summary>
    /// Keeps an int, long, string, string[] or byte[] as it is; any other value is stored as its string form.
    /// </summary>
    public void SetValue(string? name, object value)
    {
        ArgumentNullException.ThrowIfNull(value);
        CheckWritable();
        _node.Values[name ?? ""] = value is int or long or string or string[] or byte[] ? value : value.ToString()!;
    }

    public void DeleteValue(string name, bool throwOnMissingValue)
    {
        CheckWritable();
        if (!_node.Values.Remove(name) && throwOnMissingValue)
        {
            throw new ArgumentException($"No value {name} exists under {_name}.", nameof(name));
        }
    }

    /// <summary>
    /// Deletes a key that has no sub keys.
    /// </summary>
    public void DeleteSubKey(string subkey)
    {
        var (parent, childName) = FindParent(subkey);
        if (parent.SubKeys[childName].SubKeys.Count > 0)
        {
            throw new InvalidOperationException($"{PathOf(subkey)} has sub keys and cannot be deleted.");
        }

        parent.SubKeys.Remove(childName);
    }

    public void DeleteSubKeyTree(string subkey)
    {
        var (parent, childName) = FindParent(subkey);
        parent.SubKeys.Remove(childName);
    }

    public override string ToString()
    {
        return _name;
    }

    /// <summary>
    /// A handle holds no system resource here, so nothing is released; the predefined root keys stay usable,
    /// as on Windows.
    /// </summary>
    public void Dispose()
    {
    }

    private string PathOf(string subkey)
    {
        return $"{_name}\\{subkey.Trim('\\')}";
    }

    private void CheckWritable()
    {
        if (!_writable)
        {
            throw new UnauthorizedAccessException($"Cannot write to the registry key {_name}.");
        }
    }

    private Node? Find(string path, bool create)
    {
        var node = _node;
        foreach (var part in path.Split('\\', StringSplitOptions.RemoveEmptyEntries))
        {
            if (!node.SubKeys.TryGetValue(part, out var child))
            {
                if (!create)
                {
                    return null;
                }

                child = node.SubKeys[part] = new Node();
            }

            node = child;
        }

        return node;
    }

    /// <summary>
    /// The parent of an existing key and the key's own name, for a deletion.
    /// </summary>
    private (Node parent, string childName) FindParent(string subkey)
    {
        CheckWritable();
        var parts = subkey.Split('\\', StringSplitOptions.RemoveEmptyEntries);
        var parent = Find(string.Join('\\', parts[..^1]), create: false);
        if (parent == null || !parent.SubKeys.ContainsKey(parts[^1]))
        {
            throw new ArgumentException($"The key {PathOf(subkey)} does not exist.", nameof(subkey));
        }

        return (parent, parts[^1]);
    }

    private sealed class Node
    {
        public Dictionary<string, object> Values { get; } = new(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, Node> SubKeys { get; } = new(StringComparer.OrdinalIgnoreCase);
    }
}
