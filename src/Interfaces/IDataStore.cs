/*
 * Declares a key-based store whose entries are created or opened by path, with write access off by
 * default.
 */
namespace ElraBex.Interfaces
{
    public interface IDataStore
    {
        /// <summary>
        /// Joins with one backslash, so ("A", "B") gives A\B.
        /// </summary>
        public static string CombineRootAndSubKey(string rootKey, string subKey)
        {
            return $"{rootKey}\\{subKey}";
        }
        IDataStoreEntry CreateKey(string rootKey, string subKey, bool write = false);
        IDataStoreEntry CreateKey(string key, bool write = false);
        IDataStoreEntry OpenKey(string key, bool write = false);
    }
}
