/*
 * Extension methods that turn a domain shift entity and a recipe DTO into this contract's
 * presentation types, copying fields one to one.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using System;
using System.Linq;

namespace Telvidor.Application.Contract.Extensions
{
    public static class Mapper
    {
        /// <summary>
        /// Copies three fields only, and the shift's Created time becomes CreatedAt.
        /// </summary>
        public static ActiveShiftDto Map(this WorkerShift workerShift) => new ActiveShiftDto()
        {
            WorkerId = workerShift.WorkerId,
            Id = workerShift.Id,
            CreatedAt = workerShift.Created
        };

        /// <summary>
        /// productId and ingredientId are written exactly as given, so either or both may be null.
        /// </summary>
        public static IRecipe ToRecipe(this EntityRecipeDto entityRecipeDto, int? productId, int? ingredientId = null)
        {
            // CreatedAt comes from the local clock at mapping time, not from the DTO.
            return new RecipePresentation(DateTime.Now,
                entityRecipeDto.WriteOffMethod,
                productId,
                ingredientId,
                entityRecipeDto.PortionYield,
                entityRecipeDto.RecipeItems.Where(t => !t.IsDeleted).Select(item => new RecipeItemPresentation(
                    item.Id,
                    item.QuantityInPackaging,
                    item.ColdPreparationLoss,
                    item.HotPreparationLoss,
                    item.Gross,
                    item.Net,
                    item.Yield,
                    item.RecipeId,
                    item.IngredientId)));
        }
    }
}
