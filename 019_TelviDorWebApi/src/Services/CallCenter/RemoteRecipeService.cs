/*
 * Sends recipe create, update and delete requests to the call-centre API. Create and update both
 * run PrepareModel, which reads the product, recipe and ingredients from the local database and
 * replaces local ids with their ArticulId values. They then turn the API response into a Result
 * that carries either the returned recipe or a bare failure. Delete passes the article id through
 * and reports only success.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.CallCenterAPI.Contracts.Interfaces;
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Services.CallCenter
{
    public class RemoteRecipeService : IRemoteRecipeService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly ICallCenterRecipeApiService _callCenterRecipeApiService;

        public RemoteRecipeService(TelviDorDbContext dbContext, ICallCenterRecipeApiService callCenterRecipeApiService)
        {
            _dbContext = dbContext;
            _callCenterRecipeApiService = callCenterRecipeApiService;
        }

        public async Task<Result<CallCenterRecipeDto>> CreateRecipeInCallCenter(RecipeDto recipe)
        {
            var requestModel = await PrepareModel(recipe);
            var restResponse = await _callCenterRecipeApiService.CreateRecipe(requestModel);

            if (!restResponse.IsSuccess)
            {
                // The response's error details are dropped, so callers see only a failed Result.
                return Result<CallCenterRecipeDto>.CreateFail();
            }

            return Result<CallCenterRecipeDto>.CreateSuccess(restResponse.Value);
        }

        public async Task<Result<CallCenterRecipeDto>> UpdateRecipeInServer(RecipeDto recipeDto)
        {
            var requestModel = await PrepareModel(recipeDto);
            var restResponse = await _callCenterRecipeApiService.UpdateRecipe(requestModel);

            if (!restResponse.IsSuccess)
            {
                return Result<CallCenterRecipeDto>.CreateFail();
            }

            return Result<CallCenterRecipeDto>.CreateSuccess(restResponse.Value);
        }

        public async Task<bool> DeleteRecipe(int recipeArticleId)
        {
            var restResponse = await _callCenterRecipeApiService.DeleteRecipe(recipeArticleId);

            return restResponse.IsSuccess;
        }

        private async Task<CallCenterRecipeDto> PrepareModel(RecipeDto recipeDto)
        {
            // The product must exist, since its ArticulId is read directly.
            var product = await _dbContext.Products.AsNoTracking().FirstOrDefaultAsync(x => x.Id == recipeDto.ProductId);
            // A recipe not found locally is sent with Id 0; for example, recipeDto.Id 42 with no
            // matching row gives Id 0.
            var recipe = await _dbContext.Recipes.FindAsync(recipeDto.Id);
            var requestModel = new CallCenterRecipeDto
            {
                Created = recipeDto.CreatedAt,
                ProductId = product.ArticulId,
                Id = recipe == null ? 0 : recipe.ArticulId
            };

            var recipeItems = new List<CallCenterRecipeItemDto>();
            foreach (var recipeItem in recipeDto.RecipeItems)
            {
                // Runs one query per recipe item, including items that are skipped below.
                var ingredient = await _dbContext.Ingredients.AsNoTracking().FirstOrDefaultAsync(
                    x => x.Id == recipeItem.IngredientId);

                // Items with ConsumeCount -1 are left out of the request.
                if (recipeItem.ConsumeCount != -1)
                {
                    // Any LossUnitType other than Amount is sent as "percent", and the ingredient
                    // is referenced by its ArticulId, so it must exist.
                    recipeItems.Add(new CallCenterRecipeItemDto
                    {
                        ConsumeCount = recipeItem.ConsumeCount,
                        LossCount = recipeItem.LossCount,
                        TotalCount = recipeItem.TotalCount,
                        LossUnitTypeString = recipeItem.LossUnitType == Domain.Entities.LossUnitType.Amount ? "amount" : "percent",
                        IngredientId = ingredient.ArticulId
                    });
                }
            }

            // An empty RecipeItems input yields an empty list here, not null.
            requestModel.RecipeItems = recipeItems;

            return requestModel;
        }
    }
}
