/*
 * Keeps a decimal as editable text for binding and turns it back into a number on demand, guessing
 * the separator convention from the shape of the text. Value stores the raw string and raises
 * ValueChanged through the overridable OnValueChanged hook. CurrentValue parses the text again on
 * each read.
 */
using TelviDor.WPF.ViewModels;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class StringToDecimalRepresentor : ViewModelBase
    {
        private string _value;

        public event Action<StringToDecimalRepresentor> ValueChanged;

        public decimal CurrentValue
        {
            get
            {
                // Empty or whitespace-only text counts as zero, not as an error.
                if (string.IsNullOrWhiteSpace(Value))
                {
                    return 0;
                }

                var culture = CultureInfo.InvariantCulture;

                // Spaces are removed so space-grouped text such as "1 234,5" can still parse.
                var value = Value.Replace(" ", "");

                // Groups of digits and commas that end in a dot select en-US, so "1,234.56" and
                // "1.5" parse with a dot decimal. "1.234,56" and "1,5" match the second pattern
                // and select de-DE. Plain "1234" matches the first pattern. Text that matches
                // neither, such as "-5", keeps the invariant culture.
                if (Regex.IsMatch(value, @"^(:?[\d,]+\.)*\d+$"))
                {
                    culture = new CultureInfo("en-US");
                }
                else if (Regex.IsMatch(value, @"^(:?[\d.]+,)*\d+$"))
                {
                    culture = new CultureInfo("de-DE");
                }

                // NumberStyles.Number accepts a sign, group separators and a decimal point. Text
                // that still fails throws a FormatException that carries the unmodified Value.
                if (!decimal.TryParse(value, System.Globalization.NumberStyles.Number, culture, out decimal decimalValue))
                {
                    throw new FormatException("StringToDecimalRepresentor " + Value);
                }


                return decimalValue;
            }
        }


        public string Value
        {
            get => _value;
            set
            {
                SetProperty(ref _value, value, OnValueChanged);
            }
        }

        public StringToDecimalRepresentor(decimal value)
        {
            // decimal.ToString uses the current culture, so the initial text has that culture's
            // separator. The getter reads it back only by its shape.
            Value = value.ToString();
        }

        protected virtual void OnValueChanged()
        {
            ValueChanged?.Invoke(this);
        }
    }
}
