/*
 * Looks up localized strings by resource id, optionally by resource file or type; the type-based
 * lookup defaults to "Resources".
 */
using System;

namespace ElraBex.Interfaces;

public interface IProvideLocalizedStrings
{
    string GetString(string resourceId);
    string GetString(string resourceFile, string resourceId);
    string GetString(Type type, string resourceId, string resourceFile = "Resources");
}
