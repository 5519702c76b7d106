/*
 * Customer record holding contact fields, a creation time, a deletion flag and a sync flag, with
 * its delivery addresses kept as a CustomerAddress collection.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    public class Customer : BaseEntity, INeedSync
    {
        public string FIO { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public DateTime Created { get; set; }
        public bool IsDeleted { get; set; }

        public bool NeedSync { get; set; }

        public ICollection<CustomerAddress> CustomerAddresses { get; set; }
    }
}
