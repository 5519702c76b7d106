/*
 * Inverts the usual boolean-to-visibility mapping: true collapses the element, while false, null
 * or unparsable text leaves it visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TelviDor.WPF.UICore
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BooleanToVisibilityReConverter : BaseValueConverter<BooleanToVisibilityReConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool val;
            // A null value passes null into TryParse, which returns false and falls through to
            // Visible instead of throwing.
            if (bool.TryParse(value?.ToString(), out val))
                return val ? Visibility.Collapsed : Visibility.Visible;
            return Visibility.Visible;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
