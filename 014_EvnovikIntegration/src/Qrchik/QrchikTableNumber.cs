/*
 * Extracts a table number only when the title has exactly one run of digits. Table 12 gives 12 and
 * 07 keeps its zero, while Hall 2 Table 5 or a title without digits gives false and null.
 */
using System.Text.RegularExpressions;

namespace Evnovik.Integration.Qrchik;

public static class QrchikTableNumber
{
    public static bool TryExtract(string? title, out string? tableNumber)
    {
        tableNumber = null;

        if (string.IsNullOrWhiteSpace(title))
            return false;

        var matches = Regex.Matches(title, @"\d+");
        if (matches.Count != 1)
            return false;

        tableNumber = matches[0].Value;
        return true;
    }
}
