using System;
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// A cash shift; it is open while Closed still holds its default value.
    /// </summary>
    public class Shift : BaseEntity, INeedSync, ISyncable
    {
        /// <summary>
        /// Наличность
        /// </summary>
        public decimal TotalCash { get; set; }

        /// <summary>
        /// Карты
        /// </summary>
        public decimal TotalCard { get; set; }

        /// <summary>
        /// Кто открыл смену
        /// </summary>
        public int CreatedShiftWorkerId { get; set; }

        /// <summary>
        /// Кто открыл смену
        /// </summary>
        public Worker CreatedShiftWorker { get; set; }

        /// <summary>
        /// Кто закрыл смену
        /// </summary>
        public int? ClosedShiftWorkerId { get; set; }

        /// <summary>
        /// Кто закрыл смену
        /// </summary>
        public Worker ClosedShiftWorker { get; set; }

        /// <summary>
        /// Дата открытия смены
        /// </summary>
        public DateTime Created { get; set; }

        /// <summary>
        /// Дата закрытия смены
        /// </summary>
        public DateTime Closed { get; set; }

        public bool NeedSync { get; set; }
    }
}
