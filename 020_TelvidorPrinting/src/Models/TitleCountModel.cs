/*
 * Describes one ticket line: a title, a quantity that is negative for cancelled positions, the
 * target printer, a take-away flag, a guest number and, for combos, nested child lines. It also
 * formats the quantity for printing.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Telvidor.Printing.Models
{
    public class TitleCountModel
    {
        public string Title { get; set; }
        public decimal CountOrTotal { get; set; }
        /// <summary>
        /// Recomputed on every read, so the printed text follows the culture that is current at
        /// draw time.
        /// </summary>
        public string CountOrTotalToPrint => DecimalToString(CountOrTotal);
        public int GuestIdentity { get; set; }
        public string PrinterName { get; set; }
        public bool IsTakeAway { get; set; }
        public bool IsCombo { get; set; }
        public IEnumerable<TitleCountModel> ComboItems { get; set; }

        public TitleCountModel(string title, decimal countOrTotal, string printerName, bool isTakeAway, int guestIdentity)
        {
            Title = title;
            CountOrTotal = countOrTotal;
            PrinterName = printerName;
            IsTakeAway = isTakeAway;
            GuestIdentity = guestIdentity;
        }

        public TitleCountModel(
            string title, 
            decimal countOrTotal, 
            string printerName, 
            bool isTakeAway, 
            int guestIdentity, 
            bool isCombo,
            IEnumerable<TitleCountModel> childItems)
        {
            Title = title;
            CountOrTotal = countOrTotal;
            PrinterName = printerName;
            IsTakeAway = isTakeAway;
            GuestIdentity = guestIdentity;
            IsCombo = isCombo;
            ComboItems = childItems;
        }

        public TitleCountModel()
        {
        }

        /// <summary>
        /// Formats the value in the current culture, strips trailing zeros, then strips a dangling
        /// separator: 2.500 gives 2.5 and 3.00 gives 3. The separator check keeps whole numbers
        /// such as 10 from losing their zeros to TrimEnd.
        /// </summary>
        public string DecimalToString(decimal dec)
        {
            var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            var value = dec.ToString(CultureInfo.CurrentCulture);
            return !value.Contains(separator) ? value : value.TrimEnd('0').TrimEnd(separator.ToCharArray());
        }
    }
}
