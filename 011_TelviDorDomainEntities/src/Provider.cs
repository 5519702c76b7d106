/*
 * A supplier record with name, phone, organization name, a decimal balance, creation time,
 * soft-delete flag and sync flag.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class Provider : BaseEntity, IArticul, INeedSync
    {
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Stored as decimal(16, 5); nothing in this type updates it from payment transactions.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Balance { get; set; }
        public string OrganizationName { get; set; }
        public bool IsDeleted { get; set; }
        public int ArticulId { get; set; }

        public DateTime CreatedAt { get; set; }
        public bool NeedSync { get; set; }
    }
}
