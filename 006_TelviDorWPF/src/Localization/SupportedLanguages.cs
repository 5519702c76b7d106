/*
 * Lists the selectable languages, each pairing a UI culture with a separate culture for
 * formatting. Lookup by code falls back to Russian for unknown or null codes.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TelviDor.WPF.Localization;

public class SupportedLanguage
{
    private readonly string _formatCulture;

    public SupportedLanguage(string code, string title, string formatCulture)
    {
        Code = code;
        Title = title;
        _formatCulture = formatCulture;
    }

    public string Code { get; }
    public string Title { get; }
    /// <summary>
    /// Each read creates a new CultureInfo, and an unrecognised code throws
    /// CultureNotFoundException.
    /// </summary>
    public CultureInfo UiCulture => new(Code);
    public CultureInfo FormatCulture => new(_formatCulture);
}

public static class SupportedLanguages
{
    /// <summary>
    /// The en-US entry keeps ru-RU as its format culture, so English text uses Russian formatting.
    /// </summary>
    public static readonly IReadOnlyList<SupportedLanguage> All = new[]
    {
        new SupportedLanguage("uz-Latn-UZ", "O'zbek", "uz-Latn-UZ"),
        new SupportedLanguage("ru-RU", "Русский", "ru-RU"),
        new SupportedLanguage("en-US", "English", "ru-RU"),
    };

    public static SupportedLanguage Default => All.First(l => l.Code == "ru-RU");

    public static SupportedLanguage Find(string? code)
    {
        return All.FirstOrDefault(l => l.Code == code) ?? Default;
    }
}
