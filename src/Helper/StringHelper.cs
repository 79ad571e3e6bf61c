/*
 * Extension helpers that split comma-separated strings into enum or lowercased string lists and
 * join string sequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElraBex.Helper;

public static class StringHelper
{
    public const string LIST_VALUE_SEPARATOR = ",";
    public static List<T> ToEnumList<T>(this string str) where T : struct
    {
        if (!typeof(T).IsEnum)
        {
            throw new ArgumentException("Type must be an enum");
        }

        // Null input yields an empty list; parsing ignores case, but an empty string or unknown
        // name throws from Enum.Parse.
        return str?.Split(LIST_VALUE_SEPARATOR).Select(s => (T)Enum.Parse(typeof(T), s, true)).ToList() ?? [];
    }
    public static List<string> ToLowerStringList(this string str)
    {
        // ToLower uses the current culture.
        return str?.Split(LIST_VALUE_SEPARATOR).Select(s => s.ToLower()).ToList() ?? [];
    }
    public static string Join(this IEnumerable<string> list, string separator)
    {
        return string.Join(separator, list);
    }
}
