/*
 * Implements IUpdatingInterval as a plain holder whose constructor sets all three properties,
 * which stay settable afterwards.
 */
namespace Telvidor.Data.Schedule
{
    public class UpdatingInterval : IUpdatingInterval
    {
        /// <summary>
        /// Stores the tariff modification reference as given, so a null argument leaves
        /// TariffModification null.
        /// </summary>
        public UpdatingInterval (int id, bool isCanceled, ITariffModification tariffModification)
        {
            Id = id;
            IsCanceled = isCanceled;
            TariffModification = tariffModification;
        }

        public int Id { get; set; }
        public bool IsCanceled { get; set; }
        public ITariffModification TariffModification { get; set; }
    }
}
