/*
 * Disposable contract for a stored key with named values: read with default, write, delete value
 * or key, list names.
 */
using System;

namespace ElraBex.Interfaces;

public interface IDataStoreEntry : IDisposable
{
    object? GetValue(string valueName, object? defaultValue = null);
    void SetValue(string valueName, object? valueData);
    void DeleteValue(string valueName, bool throwOnMissingValue = true);
    void DeleteKey(bool recursive = false);
    string[] GetValueNames();
}
