/*
 * Maps a bound boolean to an opacity: true gives full opacity 1.0, and false gives the number
 * passed as the converter parameter.
 */
using System;
using System.Globalization;

namespace TelviDor.WPF.UICore
{
    public class BooleanToOpacityConverter : BaseValueConverter<BooleanToOpacityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (bool.Parse(value.ToString()))
            {
                return 1.0;
            }
            else
            {
                // The parameter is read with invariant culture, so "0.4" yields 0.4 under any UI
                // culture.
                return System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            }
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 1;
        }
    }
}
