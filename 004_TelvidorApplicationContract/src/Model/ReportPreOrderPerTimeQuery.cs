/*
 * Pre-order report filter for a single Date instead of a From/To range, with a PreOrderState; it
 * does not derive from ReportQuery.
 */
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Model
{
    public class ReportPreOrderPerTimeQuery
    {
        public DateTime Date { get; set; }

        public IEnumerable<int> P { get; set; }

        public PreOrderState State { get; set; }
    }
}
