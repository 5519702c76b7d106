/*
 * Colours a ProgressGrade with a brush from the application resources: Bad maps to RedBrush, Good
 * to YellowBrush and Excellent to DarkGreenBrush.
 */
using TelviDor.WPF.Models.ViewModels;
using System;
using System.Globalization;
using System.Windows;

namespace TelviDor.WPF.UICore
{
    public class ProgressGradeToColorConverter : BaseValueConverter<ProgressGradeToColorConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The grade is parsed from its string form, so an enum value or a member name such as
            // "Good" both work, while other text makes Enum.Parse throw.
            ProgressGrade grade = (ProgressGrade)Enum.Parse(typeof(ProgressGrade), value.ToString());
            if (grade == ProgressGrade.Bad)
                return Application.Current.Resources["RedBrush"];
            else if (grade == ProgressGrade.Good)
                return Application.Current.Resources["YellowBrush"];
            else if (grade == ProgressGrade.Excellent)
                return Application.Current.Resources["DarkGreenBrush"];
            // Any other grade gets a black hex string rather than a brush resource.
            return "#000000";
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
