/*
 * Declares creating, updating and snapshotting a recipe from an IRecipe, plus a query that filters
 * Recipe entities by an expression and can replace semi-products with their own recipe.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IRecipeService
    {
        Task<Result<Recipe>> CreateRecipe(IRecipe recipe);
        Task<RecipeSnapshoot> CreateRecipeSnapShoot(IRecipe recipe);
        /// <summary>
        /// where is an expression tree over Recipe, not a compiled delegate.
        /// </summary>
        Task<IEnumerable<RecipeEntity>> GetRecipes(Expression<Func<Recipe, bool>> where, bool replaceSemiProductsWithOwnRecipe);
        Task<Result> UpdateRecipe(IRecipe recipe);
    }
}
