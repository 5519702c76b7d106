using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// One worker's cash shift, with cash and card totals, the cash counted at start and end, and
    /// the correction transactions.
    /// </summary>
    public class WorkerShift : BaseEntity, INeedSync, ISyncable
    {
        /// <summary>
        /// Наличка на момент закрытия смены
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal TotalCash { get; set; }

        /// <summary>
        /// Карта на момент закрытия смены
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal TotalCard { get; set; }

        /// <summary>
        /// безналчиным уже не будет
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal TotalCashless { get; set; }

        /// <summary>
        /// Сколько вводит официант деньги в разделе "На конец смены" при закрытии смены 
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal CashAtEndOfShift { get; set; }

        /// <summary>
        /// Сколько вводит официант деньги в разделе "Остаток наличных в кассе на начало смены" при открытии смены
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal CashAtStartOfShift { get; set; }

        /// <summary>
        /// Дата закрытия
        /// </summary>
        public DateTime Closed { get; set; }

        /// <summary>
        /// Дата создания смены
        /// </summary>
        public DateTime Created { get; set; }

        /// <summary>
        /// Официант, который открыл смену
        /// </summary>
        public int WorkerId { get; set; }

        /// <summary>
        /// Официант, который открыл смену
        /// </summary>
        public Worker Worker { get; set; }

        public bool NeedSync { get; set; }

        /// <summary>
        /// Официант, который закрыл смену
        /// </summary>
        public int? WorkerClosedId { get; set; }

        /// <summary>
        /// Официант, который закрыл смену
        /// </summary>
        public Worker WorkerClosed { get; set; }

        /// <summary>
        /// Терминал на котором авторизован сотрудник
        /// </summary>
        public int? TerminalId { get; set; }

        /// <summary>
        /// Nullable through TerminalId, so a shift may have no terminal.
        /// </summary>
        public Terminal Terminal { get; set; }

        /// <summary>
        /// Разница наличности при закрытии смены
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Difference { get; set; }
        public ShiftDifferenceType ShiftDifferenceType { get; set; }

        /// <summary>
        /// Смена закрыта
        /// </summary>
        public bool IsClosed
        {
            get
            {
                // An unset closing date stays at DateTime.MinValue, so any other value means the
                // shift is closed; setting Closed to MinValue reopens it.
                return Closed != DateTime.MinValue;
            }
        }

        /// <summary>
        /// z-отчет
        /// </summary>
        public int? FiskalZReportId { get; set; }

        /// <summary>
        /// Смена мигрирована
        /// </summary>
        public bool IsMigrated { get; set; }

        #region Collections

        /// <summary>
        /// Операции с деньгами
        /// </summary>
        public ICollection<AccountTransaction> Transactions { get; set; }

        /// <summary>
        /// Операции связанные с коррекцией наличности в смене
        /// </summary>
        public ICollection<AccountTransaction> CorrectionTransactions { get; set; }

        #endregion

        /// <summary>
        /// Nullable, yet every new instance starts with a fresh value.
        /// </summary>
        public Guid? SyncId { get; set; } = Guid.NewGuid();
    }
}
