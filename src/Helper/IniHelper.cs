using IniParser.Model;
using System.Linq;

namespace ElraBex.Helper;

public static class IniHelper
{
    /// <summary>
    ///     Gets the value associated with the first matching key name in the section.
    /// </summary>
    /// <param name="section">The section to search for the key name.</param>
    /// <param name="keyName">The key name to search for.</param>
    /// <returns>The value associated with the first matching key name, or null if no matching key found.</returns>
    public static string GetValueOfFirstKey(this SectionData section, string keyName)
    {
        // Key names are matched with ordinal, case-sensitive equality, and only the first match is
        // used when names repeat.
        return section.Keys.FirstOrDefault(k => k.KeyName.Equals(keyName))?.Value;
    }
}
