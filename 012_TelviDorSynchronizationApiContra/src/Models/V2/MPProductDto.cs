/*
 * Describes one product entry with price, priority, category and sale flags, plus its modifier
 * groups. It has no Url, and ProductId is nullable, so an entry may carry no product link.
 */
using System;
using System.Collections.Generic;
using TelviDor.Shared.DTO;
using TelviDor.Synchronization.Api.Contracts.Models.V2;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class MPProductDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public decimal Price { get; set; }
        public Int32 Priority { get; set; }
        public int? ProductId { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsComboOrIsParent { get; set; }
        public bool InSale { get; set; }
        public int CategoryId { get; set; }
        public IEnumerable<MPProductModifierGroupDto> Groups { get; set; }
    }
}
