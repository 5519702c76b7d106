/*
 * Formats a card number for display by removing spaces and regrouping the characters in fours.
 * ConvertBack removes spaces again and regroups only text longer than sixteen characters.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace TelviDor.WPF.UICore
{
    public class UserCardNumberDisplayConverter : BaseValueConverter<UserCardNumberDisplayConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var resultStr = value?.ToString();
            if (resultStr == null) return null;


            resultStr = resultStr.Replace(" ", "");
            // A masked 16-character number keeps its asterisks grouped, so 123456******7890
            // becomes 1234 56** **** 7890.
            if (resultStr.Contains("*") && resultStr.Length == 16)
            {
                return Regex.Replace(resultStr, "(\\w{4})(\\w{2})(\\*{2})(\\*{4})(\\w{4})", "$1 $2$3 $4 $5");
            }
            // Only a run of 16 word characters matches all four groups, so input of 13 to 15
            // characters comes back unchanged.
            if (resultStr.Length >= 13 && resultStr.Length <= 16)
            {
                return Regex.Replace(resultStr, "(\\w{4})(\\w{4})(\\w{4})(\\w{4})", "$1 $2 $3 $4");
            }
            else if (resultStr.Length >= 9 && resultStr.Length <= 12)
            {
                // The pattern consumes nine characters and the rest are appended, so 1234567890
                // becomes 1234 5678 90.
                return Regex.Replace(resultStr, "(\\w{4})(\\w{4})(\\w)", "$1 $2 $3");
            }
            else if (resultStr.Length >= 5 && resultStr.Length <= 8)
            {
                return Regex.Replace(resultStr, "(\\w{4})(\\w)", "$1 $2");
            }
            // Under five characters, exactly four gain a trailing space, as in "1234 ", and fewer
            // come back as they are.
            return Regex.Replace(resultStr, "(\\w{4})", "$1 ");
        }
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            var resultStr = value.ToString().Replace(" ", "");
            if (resultStr.Length > 16)
            {
                return Regex.Replace(resultStr, "(\\w{4})(\\w{4})(\\w{4})(\\w{4})", "$1 $2 $3 $4");
            }
            return resultStr;

        }
    }
}
