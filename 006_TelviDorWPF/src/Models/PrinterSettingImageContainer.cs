/*
 * Holds a printer view with an optional top image and bottom bitmap for printer settings.
 */
using System.Windows.Media.Imaging;
using TelviDor.Domain.Entities;

namespace TelviDor.WPF.Models
{
    public class PrinterSettingImageContainer
    {
        public PrinterView PrinterView { get; set; }

        public BitmapSource Top { get; set; }

        public BitmapSource Bottom { get; set; }

        public BitmapImage TopImage { get; set; }

        /// <summary>
        /// True only when Top and Bottom are both set; TopImage is not checked.
        /// </summary>
        public bool HasBothImage() => Top != null && Bottom != null;
    }
}
