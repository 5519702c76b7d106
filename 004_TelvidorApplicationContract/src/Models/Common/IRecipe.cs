/*
 * Declares a recipe that extends IEntityRecipe with a creation time, a portion yield, a write-off
 * method and its ingredient lines as IRecipeItem entries.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models.Common
{
    public interface IRecipe : IEntityRecipe
    {
        DateTime CreatedAt { get; set; }
        decimal PortionYield { get; set; }
        WriteOffMethod WriteOffMethod { get; set; }
        IEnumerable<IRecipeItem> RecipeItems { get; set; }
    }
}
