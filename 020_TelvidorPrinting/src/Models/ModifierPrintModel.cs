/*
 * Holds a named modifier amount with two hide flags, and renders the amount as current-culture
 * text with trailing fractional zeros removed.
 */
using System;

namespace Telvidor.Printing.Models
{
    public class ModifierPrintModel
    {
        public string Name { get; set; }
        public decimal Amount { get; set; }
        public string AmountToPrint { get { return DecimalToString(Amount); } }

        public bool HideIfDefault { get; set; }
        public bool HideAmount { get; set; }

        public ModifierPrintModel(string name, decimal amount, bool hideIfDefault, bool hideAmount = false)
        {
            this.Name = name;
            this.Amount = amount;
            this.HideIfDefault = hideIfDefault;
            this.HideAmount = hideAmount;
        }

        public string DecimalToString(decimal dec)
        {
            var decSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            var str = dec.ToString(System.Globalization.CultureInfo.CurrentCulture);
            // Text without a decimal separator has no fractional zeros, so trimming it would
            // wrongly cut integer zeros, as in 100.
            if (!str.Contains(decSep))
                return str;
            // For example 12.500 becomes "12.5", and 3.00 becomes "3." and then "3".
            return str.TrimEnd('0').TrimEnd(decSep.ToCharArray());
        }
    }
}
