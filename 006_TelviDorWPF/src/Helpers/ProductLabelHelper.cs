/*
 * Checks a scanned label text against a product barcode. It returns false, with a resource
 * message, for the first rule that fails.
 */
using System;
using System.Linq;

namespace TelviDor.WPF.Helpers
{
    public static class ProductLabelHelper
    {
        public static bool IsValidLabel(string label, string barcode, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (string.IsNullOrWhiteSpace(barcode))
            {
                errorMessage = Properties.Resources.ProductBarcodeDoesntExist;
                return false;
            }

            // label must not be null here, because Contains is called on it; the match is ordinal
            // and case-sensitive.
            if (!label.Contains(barcode))
            {
                errorMessage = string.Format(Properties.Resources.LabelDoesntMatchToProductBarcode, barcode);
                return false; ;
            }

            // Containing the barcode is not enough. With barcode 4601, the label 4601 fails here,
            // while 4601X passes.
            if (label.Length <= barcode.Length)
            {
                errorMessage = Properties.Resources.LabelIsNotValid;
                return false;
            }

            return true;
        }
    }
}
