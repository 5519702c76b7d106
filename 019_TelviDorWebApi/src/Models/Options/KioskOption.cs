namespace TelviDor.WebApi.Models.Options
{
    /// <summary>
    /// Настройки киоска самообслуживания
    /// </summary>
    public class KioskOption
    {
        /// <summary>
        /// Configuration section name these settings are bound from; renaming it silently leaves
        /// the defaults in effect.
        /// </summary>
        public static string Key => "Kiosk";

        /// <summary>
        /// Время в минутах, по истечении которого неоплаченные заказы отменяются
        /// </summary>
        public int UnpaidOrderCancelMinutes { get; set; } = 30;

        /// <summary>
        /// Режим тестовой оплаты
        /// </summary>
        public bool TestPayment { get; set; }
    }
}
