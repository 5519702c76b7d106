/*
 * Query parameters for a report filtered by a list of integers in Cat, an XYZVariationPeriod and
 * an ABCXYZDView, on top of the inherited From/To range.
 */
using TelviDor.Shared.Enumerations;

using System.Collections.Generic;

namespace Telvidor.Application.Contract.Model
{
    public class ABCZYZQuery : ReportQuery
    {
        public IEnumerable<int> Cat { get; set; }

        public XYZVariationPeriod Period { get; set; }

        public ABCXYZDView View { get; set; }

        public int A { get; set; }

        public int B { get; set; }
    }
}
