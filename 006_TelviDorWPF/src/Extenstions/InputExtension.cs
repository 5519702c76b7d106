/*
 * Edits a numeric entry string in response to key and text events, and formats it for display with
 * spaces between digit groups and a comma as the decimal mark. TextBox_PreviewKeyDown decides
 * whether a key passes through. Digits return false, so the later TextBox_PreviewTextInput appends
 * the typed text. Comma and backspace are applied to the string at once and stay marked handled.
 * The string "0" acts as the empty state: appending replaces it, and backspace falls back to it.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace TelviDor.WPF.Extenstions
{
    public static class InputExtension
    {
        public static (bool, string) TextBox_PreviewKeyDown(this string textBox, Key key)
        {
            var handle = true;

            // Only top-row and keypad digits clear the flag; for any other key it stays true, so
            // its text is not appended.
            if ((key >= Key.D0 && key <= Key.D9) || (key >= Key.NumPad0 && key <= Key.NumPad9))
            {
                handle = false;
            }
            else if (key == Key.OemComma || key == Key.Decimal)
            {
                textBox = AddCommaIfDoesntExist(textBox);
            }
            else if (key == Key.Back)
            {
                textBox = BackSpaceTextBox(textBox);
            }

            return (handle, textBox);
        }

        public static string TextBox_PreviewTextInput(this string textBox, System.Windows.Input.TextCompositionEventArgs e, bool handle)
        {
            if (!handle)
            {
                textBox = AddValueToTextBox(textBox, e.Text);
            }

            // The flag is copied to e.Handled in both cases, so a true flag also stops the
            // control's own insertion.
            e.Handled = handle;
            return textBox;
        }

        public static string AddCommaIfDoesntExist(this string textBox)
        {
            if (!textBox.Contains(","))
            {
                textBox += ",";
            }

            return textBox;
        }

        public static string AddValueToTextBox(this string textBox, string value)
        {
            if (textBox == "0")
            {
                textBox = string.Empty;
            }

            textBox += value;
            return textBox;
        }

        public static string BackSpaceTextBox(this string textBox)
        {
            // Example: "12" becomes "1", then "1" becomes "" and is returned as "0"; an empty or
            // "0" input stays "0".
            if (textBox.Length > 0 && textBox != "0")
            {
                textBox = textBox.Substring(0, textBox.Length - 1);
                if (textBox == string.Empty)
                {
                    return "0";
                }

                return textBox;
            }

            return "0";
        }

        public static string FormatInput(this string input)
        {
            if (input == "0")
                return "0";

            if (input.EndsWith(","))
                return input;

            // Inputs of up to three characters, such as "123", need no group separator and are
            // returned as typed.
            if (input.Length <= 3)
                return input;

            if (input.StartsWith("0,"))
            {
                return input;
            }

            var culture = CultureInfo.InvariantCulture;
            var cleanInput = input?.Replace(" ", "");

            if (Regex.IsMatch(cleanInput, @"^(:?[\d,]+\.)*\d+$"))
            {
                culture = new CultureInfo("en-US");
            }
            else if (Regex.IsMatch(cleanInput, @"^(:?[\d.]+,)*\d+$"))
            {
                culture = new CultureInfo("de-DE");
            }

            decimal.TryParse(cleanInput, NumberStyles.Number, culture, out var decimalValue);

            // A value with a separator that ends in 0, such as "1,50", is returned unformatted,
            // which keeps the trailing zero the user typed.
            if (cleanInput.Contains(",") || cleanInput.Contains("."))
            {
                if (cleanInput.EndsWith("0"))
                {
                    return cleanInput;
                }
            }

            // Example: "1234567" parses to 1234567 and formats as "1 234 567".
            return decimalValue.ToString("###,###,###,###.####", new NumberFormatInfo
            {
                NumberGroupSeparator = " ",
                NumberDecimalSeparator = ",",
            });
        }
    }
}
