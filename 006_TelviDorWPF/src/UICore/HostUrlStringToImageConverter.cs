/*
 * Turns a bound IHaveImage into a BitmapImage loaded from its Image string used as an absolute
 * URI. Anything else, an item without an image, or a failed load gives null, so the bound image
 * stays empty.
 */
using TelviDor.Shared.Models;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace TelviDor.WPF.UICore
{
    [ValueConversion(typeof(bool), typeof(BitmapImage))]
    public class HostUrlStringToImageConverter : BaseValueConverter<HostUrlStringToImageConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IHaveImage a)
            {
                if (!a.HasImage)
                    return null;
                try
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    // OnLoad reads the whole image into memory during EndInit, so the source is
                    // not needed after loading.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    // A relative or malformed string makes the Uri constructor throw, which is
                    // caught below.
                    image.UriSource = new Uri(a.Image);
                    image.EndInit();
                    return image;
                }
                catch (Exception)
                {

                }
            }
            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: nothing is converted back.
            return null;
        }
    }
}
