/*
 * Shift payment summary with all totals, storned totals and change amounts keyed by payment method
 * id. Only the dictionary starts non-null.
 */
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    public class ShiftPaymentRoot
    {
        public IEnumerable<ShiftPaymentTotal> AllPayments
        {
            get;
            set;
        }

        public IEnumerable<ShiftPaymentTotal> StornedPayments
        {
            get;
            set;
        }

        public Dictionary<int, decimal> ChangePerPaymentMethod { get; set; } = new Dictionary<int, decimal>();
    }
}
