/*
 * Describes a recipe by its decimal portion yield, write-off method and ingredient items.
 */
using TelviDor.Domain.Enumerations;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO;

public class EntityRecipeDto
{
    public int RecipeId { get; set; }
    public decimal PortionYield { get; set; }
    public WriteOffMethod WriteOffMethod { get; set; }
    public ICollection<RecipeItemDto> RecipeItems { get; set; }
}
