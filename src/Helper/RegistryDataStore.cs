using ElraBex.Interfaces;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Security.AccessControl;

namespace ElraBex.Helper
{
    public class RegistryDataStore : IDataStore
    {
        /// <summary>
        /// Each root name is tried in order against the full key string.
        /// </summary>
        private static readonly List<(string RegKeyName, RegistryKey RegKey)> StringToKeyRoot = new()
        {
            ("HKEY_CLASSES_ROOT", Registry.ClassesRoot),
            ("HKEY_USERS", Registry.Users),
            ("HKEY_CURRENT_CONFIG", Registry.CurrentConfig),
            ("HKEY_LOCAL_MACHINE", Registry.LocalMachine),
            ("HKEY_CURRENT_USER", Registry.CurrentUser),
        };

        public IDataStoreEntry CreateKey(string rootKey, string subKey, bool write = false)
        {
            return CreateKey(IDataStore.CombineRootAndSubKey(rootKey, subKey), write);
        }
        public IDataStoreEntry CreateKey(string key, bool write = false)
        {
            var parsedKey = ParseKey(key);
            var fullSubKeyPath = parsedKey.subKey;
            var root = parsedKey.rootKey;
            // Creates the key if it is absent, or opens it if it exists, so both paths return an
            // entry.
            var subKey = root.CreateSubKey(fullSubKeyPath, write);
            return new RegistryDataStoreEntry(root, subKey, fullSubKeyPath);
        }
        public IDataStoreEntry OpenKey(string key, bool write = false)
        {
            var parsedKey = ParseKey(key);
            var fullSubKeyPath = parsedKey.subKey;
            var root = parsedKey.rootKey;
            // When writing, the handle gets exactly QueryValues and SetValue rights; it does not
            // get the right to create subkeys.
            var accessRights = RegistryRights.QueryValues | RegistryRights.SetValue;
            RegistryKey subKey;
            if (write)
            {
                subKey = root.OpenSubKey(fullSubKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree, accessRights);
            }
            else
            {
                subKey = root.OpenSubKey(fullSubKeyPath);
            }

            // Returns null rather than throwing when the key does not exist.
            return subKey == null ? null : new RegistryDataStoreEntry(root, subKey, fullSubKeyPath);
        }
        public static (string subKey, RegistryKey rootKey) ParseKey(string key)
        {
            foreach (var item in StringToKeyRoot)
            {
                var rootKeyName = item.RegKeyName;
                var rootKey = item.RegKey;
                // A key with no recognised root name gives one part and moves on to the next root.
                var subKeys = key.Split(rootKeyName);
                if(subKeys.Length == 2)
                {
                    return (subKeys[1].Trim('\\'), rootKey);
                }
                else if(subKeys.Length > 2)
                {
                    // A root name that appears more than once splits the key into more pieces;
                    // the pieces after the first are joined with the root name again.
                    return (StringHelper.Join(subKeys[1..], rootKeyName).Trim('\\'), rootKey);
                }
            }
            // A key with no root name is read as a subkey of HKEY_LOCAL_MACHINE.
            return (key, Registry.LocalMachine);
        }
    }

    /// <summary>
    /// Implementation of IDataStoreEntry that wraps RegistryKey objects from the Win32.Registry api.
    /// </summary>
    public sealed class RegistryDataStoreEntry : IDataStoreEntry, IDisposable
    {
        private bool _disposed;

        private RegistryKey Key { get; }
        private RegistryKey RootKey { get; }
        private string SubKeyPath { get; }

        public RegistryDataStoreEntry(RegistryKey root, RegistryKey key, string subKeyPath)
        {
            RootKey = root;
            Key = key;
            SubKeyPath = subKeyPath;
        }

        /// <summary>
        /// Get a value of a given value name in the wrapped RegistryKey
        /// </summary>
        /// <param name="valueName">Name of the value to be fetched</param>
        /// <param name="defaultValue">Value to return if the value does not exist</param>
        public object GetValue(string valueName, object defaultValue = null)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            return Key.GetValue(valueName, defaultValue);
        }

        /// <summary>
        /// Set a value to a given value name in the wrapped RegistryKey
        /// </summary>
        /// <param name="valueName">Name of the value to be set</param>
        /// <param name="valueData">New value to set to the RegistryKey</param>
        public void SetValue(string valueName, object valueData)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            Key.SetValue(valueName, valueData);
        }

        /// <summary>
        /// Delete the named value from the RegistryKey
        /// </summary>
        /// <param name="valueName">Name of the value to be deleted</param>
        /// <param name="throwOnMissingValue">Whether or not to throw an exception if the value does not exist in the current RegistryKey</param>
        public void DeleteValue(string valueName, bool throwOnMissingValue = true)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            Key.DeleteValue(valueName, throwOnMissingValue);
        }

        public void DeleteKey(bool recursive = false)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            if (recursive)
            {
                // Deletion goes through the root because a key cannot delete itself; the
                // non-recursive form throws if the key has subkeys.
                RootKey?.DeleteSubKeyTree(SubKeyPath);
            }
            else
            {
                RootKey?.DeleteSubKey(SubKeyPath);
            }
            // The entry cannot be used after deletion; any further call throws
            // ObjectDisposedException.
            Dispose();
        }

        public string[] GetValueNames()
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            return Key?.GetValueNames() ?? Array.Empty<string>();
        }

        public override bool Equals(object obj)
        {
            // The same subkey path under two different roots is a different key.
            return obj is RegistryDataStoreEntry reg && SubKeyPath.Equals(reg.SubKeyPath) && Equals(RootKey, reg.RootKey);
        }

        public override int GetHashCode()
        {
            return SubKeyPath == null ? 0 : SubKeyPath.GetHashCode();
        }

        public override string ToString()
        {
            return Key?.ToString() ?? "null";
        }

        #region IDispose

        /// <summary>
        /// Implements the interface IDispose, which marks a class as disposable
        /// As a lightweight class, it does not use unmanaged resources, so just
        /// calls dispose on the RegistryKey class if it exists.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (!_disposed && disposing)
            {
                Key?.Dispose();
                // The entry also disposes the shared root key, such as Registry.LocalMachine, that
                // it was given.
                RootKey?.Dispose();
                _disposed = true;
            }
        }

        #endregion
    }
}
