using TelviDor.Domain.Entities.Common;
using System;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// A fiscal product code prefix loaded from the cloud (Value is unique).
    /// </summary>
    public class MxikPrefix : BaseEntity
    {
        public string Value { get; set; }
        public string Title { get; set; }
        public bool CashRestricted { get; set; }
        public bool ScanNotRequired { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;
    }
}
