using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    /// <summary>
    /// Lists the product ids that lack an ИКПУ code, which blocks validation.
    /// </summary>
    public class ValidatedQuavonoOrderErrorResponseDto
    {
        /// <summary>
        /// id продуктов без ИКПУ.
        /// </summary>
        public IEnumerable<int> ProductsIdWithoutIcps { get; set; }
    }
}
