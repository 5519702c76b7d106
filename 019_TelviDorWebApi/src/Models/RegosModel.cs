/*
 * Pairs a RegosDevice entity with the RegosOrderDto order it carries.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Models;

namespace TelviDor.WebApi.Models
{
    public class RegosModel
    {
        public RegosDevice RegosDevice { get; set; }
        public RegosOrderDto Order { get; set; }
    }
}
