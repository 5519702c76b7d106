/*
 * Entity holding one hall layout's canvas height and width, with a SyncId generated for each new
 * instance.
 */
using TelviDor.Domain.Entities.Common;
using System;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Canvas size of a hall layout.
    /// </summary>
    public class HallLayoutSetting : BaseEntity
    {
        public int HallLayoutId { get; set; }
        public HallLayout HallLayout { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public Guid SyncId { get; set; } = Guid.NewGuid();
    }
}
