/*
 * A recipe tied to the entity given by EntityId and EntityName. It holds the portion yield,
 * write-off method and recipe item lines, and IsProduct marks whether the entity is a product.
 */
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Enumerations;

using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    public class RecipeEntity
    {
        public int Id { get; set; }

        public string EntityName { get; set; }

        public int EntityId { get; set; }

        public decimal PortionYield { get; set; }

        public bool IsProduct { get; set; }

        public WriteOffMethod WriteOffMethod { get; set; }

        public IEnumerable<RecipeItemEntity> Items { get; set; }
    }
}
