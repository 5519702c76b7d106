/*
 * TV display payload: the initial list of orders together with the display style.
 */
using TelviDor.Domain.Entities;

using System.Collections.Generic;

namespace TelviDor.WebApi.Models.Request
{
    public class RootModelForTvRequest
    {
        public IEnumerable<OrderForTvRequest> Initial { get; set; }

        public TvControlsStyle Style { get; set; }
    }
}
