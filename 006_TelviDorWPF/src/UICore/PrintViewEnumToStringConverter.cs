/*
 * Maps a PrinterView value to an upper-cased, localized label taken from Resources, for display in
 * bindings.
 */
using TelviDor.Domain.Entities;
using TelviDor.WPF.Properties;
using System;
using System.Globalization;
using System.Windows.Data;

namespace TelviDor.WPF.UICore
{

    [ValueConversion(typeof(PrinterView), typeof(string))]
    public class PrintViewEnumToStringConverter : BaseValueConverter<PrintViewEnumToStringConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parsing ToString() accepts either the enum value or its name as a string. A null
            // value, or a name that is not defined, makes Enum.Parse throw.
            switch ((PrinterView)Enum.Parse(typeof(PrinterView), value?.ToString()))
            {
                // ToUpper uses the current culture.
                case PrinterView.Local: return Resources.InTheEstablishment.ToUpper();
                case PrinterView.Delivery: return Resources.Take_Away.ToUpper();
                case PrinterView.Home: return Resources.Deliver.ToUpper();
                case PrinterView.Poule: return Resources.Hall.ToUpper();
                case PrinterView.CallCenter: return Resources.CallCenter.ToUpper();
                // A numeric string such as "42" parses to an undefined PrinterView and ends here
                // as an empty string.
                default: return "";
            }
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotImplementedException();
        }
    }
}
