using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    /// <summary>
    /// Request to check that every visible product can be sold through the payment service.
    /// </summary>
    public class ValidateQuavonoOrderDto
    {
        /// <summary>
        /// id - всех видимых продуктов.
        /// </summary>
        public IEnumerable<int> ProductsIdList { get; set; }
    }
}
