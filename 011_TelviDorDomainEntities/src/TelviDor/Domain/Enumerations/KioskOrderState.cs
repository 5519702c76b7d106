/*
 * Kiosk order states, each with a Russian display label shown in the UI.
 */
using System.ComponentModel.DataAnnotations;

namespace TelviDor.Domain.Enumerations
{
    public enum KioskOrderState
    {
        [Display(Name = "Ожидает оплаты")]
        WaitingPayment = 0,

        [Display(Name = "Оплачен")]
        Paid = 1,

        [Display(Name = "Выполнен")]
        Fulfilled = 2,

        [Display(Name = "Отменён")]
        Canceled = 3,

        /// <summary>
        /// Alias with value 0, so it equals WaitingPayment and ToString may return either name.
        /// </summary>
        [Display(Name = "Ожидает оплаты")]
        Created = WaitingPayment
    }
}
