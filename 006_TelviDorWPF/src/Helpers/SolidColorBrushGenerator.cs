/*
 * Derives a repeatable opaque color from a string. The first three bytes of the MD5 hash of its
 * UTF-8 bytes become red, green and blue, so the same title always gives the same brush.
 */
using System.Security.Cryptography;
using System.Text;
using System.Windows.Media;

namespace TelviDor.WPF.Helpers
{
    public static class SolidColorBrushGenerator
    {
        public static SolidColorBrush GetBrushById(string title)
        {
            byte[] hash = GenerateHash(title);

            byte r = hash[0];
            byte g = hash[1];
            byte b = hash[2];

            return new SolidColorBrush(Color.FromRgb(r, g, b));
        }

        private static byte[] GenerateHash(string title)
        {
            using var md5 = MD5.Create();
            // A null title makes GetBytes throw ArgumentNullException.
            return md5.ComputeHash(Encoding.UTF8.GetBytes(title));
        }
    }
}
