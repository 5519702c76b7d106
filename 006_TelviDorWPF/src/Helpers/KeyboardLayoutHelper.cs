/*
 * Reads the current input language from Windows Forms, either as its CultureInfo or as a lowercase
 * two-letter ISO code.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace TelviDor.WPF.Helpers
{
    public static class KeyboardLayoutHelper
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetKeyboardLayout(uint idThread);
        /// <summary>
        /// For example, a Russian layout gives "ru" and an English one gives "en".
        /// </summary>
        public static string GetCurrentInputLanguage() => 
            System.Windows.Forms.InputLanguage
            .CurrentInputLanguage
            .Culture
            .TwoLetterISOLanguageName
            .ToLower();

        public static CultureInfo GetCurrentCulture() => System.Windows.Forms.InputLanguage.CurrentInputLanguage.Culture;
    }
}
