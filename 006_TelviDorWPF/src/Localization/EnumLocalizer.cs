/*
 * Resolves enum display text from a resource string keyed by type and value, then a Display
 * attribute name, then the raw name.
 */
using System;
using System.Reflection;

namespace TelviDor.WPF.Localization;

public static class EnumLocalizer
{
    /// <summary>
    /// Combined flag names lose their separators, so a value printing as "A, B" yields the key
    /// TypeName_AB.
    /// </summary>
    public static string KeyOf(Enum value) =>
        value.GetType().Name + "_" + value.ToString().Replace(", ", "");

    public static string Localize(this Enum value, System.Globalization.CultureInfo? culture = null)
    {
        if (value == null) return string.Empty;
        return EnumStrings.ResourceManager.GetString(KeyOf(value), culture)
            ?? DisplayNameOf(value)
            ?? value.ToString();
    }

    private static string? DisplayNameOf(Enum value)
    {
        var field = value.GetType().GetField(value.ToString());
        return field?.GetCustomAttribute<System.ComponentModel.DataAnnotations.DisplayAttribute>()?.GetName();
    }
}
