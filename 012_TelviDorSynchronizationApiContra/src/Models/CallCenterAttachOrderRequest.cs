/*
 * Request body pairing one date and one courier id with a list of order ids.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class CallCenterAttachOrderRequest
    {
        public DateTime Date { get; set; }
        public int CourierId { get; set; }
        public IEnumerable<int> OrderIdList { get; set; }
    }
}
