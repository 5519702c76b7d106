/*
 * Request that assigns a set of orders, by id, to one courier.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.Models
{
    public class AttachingOrderToCourierRequest
    {
        public IEnumerable<int> OrderIds { get; set; }
        public int CourierId { get; set; }
    }
}
