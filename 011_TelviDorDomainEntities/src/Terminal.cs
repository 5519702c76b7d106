/*
 * A registered terminal device: title, token, device and OS data, last address and activity,
 * balance, notification switches, KDS product id arrays, update stage, theme and local settings,
 * and the last login worker.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Implements INeedSyncManual rather than INeedSync, while still exposing a NeedSync flag.
    /// </summary>
    public class Terminal : BaseEntity, INeedSyncManual
    {
        public bool NeedSync { get; set; }
        public string Title { get; set; }
        public string Token { get; set; }
        public string DeviceName { get; set; }
        public string DisplayShortName { get; set; }
        public string LastIpAddress { get; set; }
        /// <summary>
        /// Non-nullable, so a new instance holds DateTime.MinValue until set.
        /// </summary>
        public DateTime LastActiveAt { get; set; }
        public bool IsActive { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Balance { get; set; }
        public string ConnectionId { get; set; }

        public bool AcceptPreOrderNotification { get; set; }
        public bool AcceptQuavonoPaymentNotification { get; set; }
        public bool AcceptAwaitingTableOrderNotification { get; set; }
        public bool AcceptDeliveryAggregatorNotification { get; set; }
        public bool IsKDS { get; set; }
        /// <summary>
        /// Arrays with no initializer, so they are null until set; KDSComboProductsJson beside them
        /// holds further data as text that this type does not parse.
        /// </summary>
        public int[] KDSProductIds { get; set; }
        public int[] KDSComboProductIds { get; set; }
        public string KDSComboProductsJson { get; set; }
        public int[] KDSPrintProductIds { get; set; }

        /// <summary>
        /// A 64-bit counter, so it stays far below the overflow an int would reach.
        /// </summary>
        public long LastOutboxSequence { get; set; }

        public string AppVersion { get; set; }
        public TerminalUpdateStage UpdateStage { get; set; }
        public DateTime? LastUpdateRequestedAt { get; set; }


        public string Theme { get; set; }

        /// <summary>
        /// Free-form text; the nullable LocalSettingsUpdatedAt beside it is not changed by this
        /// type when LocalSettings changes.
        /// </summary>
        public string LocalSettings { get; set; }

        public DateTime? LocalSettingsUpdatedAt { get; set; }

        public string OSName { get; set; }
        public string OSVersion { get; set; }
        public OSFamily OSFamily { get; set; }
        public TerminalDeviceType DeviceType { get; set; }


        public DateTime? LastLoginAt { get; set; }

        /// <summary>
        /// Nullable, so a terminal with no login has no worker here.
        /// </summary>
        public int? LastLoginWorkerId { get; set; }

        public Worker LastLoginWorker { get; set; }
    }
}
