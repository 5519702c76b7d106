/*
 * Ledger account holding a title, a current and a starting balance, a type, main, deleted, hidden
 * and sync flags, and an articul id.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class Account : BaseEntity, INeedSync, ISyncable, IArticul
    {
        public string Title { get; set; }

        /// <summary>
        /// decimal(16, 5) keeps 5 fractional and 11 integer digits, so the largest storable balance
        /// is 99999999999.99999.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Balance { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal StartingBalance { get; set; }
        public AccountType Type { get; set; }
        public bool IsMain { get; set; }
        public bool IsDeleted { get; set; }
        public bool NeedSync { get; set; }
        public int ArticulId { get; set; }


        public bool HidenAccount { get; set; }


    }
}
