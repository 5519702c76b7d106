/*
 * Lists the culture of every installed input language, in the order Windows Forms reports them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Globalization;
using System.Windows.Forms;

namespace TelviDor.WPF.Helpers
{
    /// <summary>
    /// Минимальный помощник: возвращает список CultureInfo для всех INSTALLED InputLanguages.
    /// </summary>
    public static class SystemLocalizationHelper
    {
        /// <summary>
        /// Several layouts can share one culture, and duplicates are not removed.
        /// </summary>
        public static List<CultureInfo> GetSystemInputLanguages() => 
            InputLanguage.InstalledInputLanguages
                .Cast<InputLanguage>()
                .Select(il => il.Culture)
                .ToList();
    }
}
