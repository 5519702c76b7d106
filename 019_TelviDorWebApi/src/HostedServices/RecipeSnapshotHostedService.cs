/*
 * Once at startup, creates a snapshot for every recipe that has none yet. It loads all recipes
 * with their items, indexes them by product id and by ingredient id, and drops from both indexes
 * every id that already appears in an existing snapshot. Each remaining recipe goes as a
 * RecipePresentation stamped with the current local time to IRecipeService.CreateRecipeSnapShoot,
 * and SaveChangesAsync is then called on the scope's context.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace TelviDor.WebApi.HostedServices
{
   public class RecipeSnapshotHostedService : BackgroundService
   {
      private readonly IServiceScopeFactory _serviceScopeFactory;

      public RecipeSnapshotHostedService(IServiceScopeFactory serviceScopeFactory)
      {
         _serviceScopeFactory = serviceScopeFactory;
      }

      protected override async Task ExecuteAsync(CancellationToken stoppingToken)
      {
          using var scope = _serviceScopeFactory.CreateScope();
          var dbContext = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
          var service = scope.ServiceProvider.GetRequiredService<IRecipeService>();
         
          // Получаем рецепты для продуктов и продуктов-полуфабрикатов
          var recipeForProductWithRecipeItems = await dbContext.Recipes
             .Include(t => t.RecipeItems)
             .ToListAsync();

          // ToDictionary throws on a duplicate key, so two recipes with the same ProductId end the
          // run with an exception before any snapshot is made.
          var productsIdList = recipeForProductWithRecipeItems.Where(t => t.ProductId != null)
             .ToDictionary(t => t.ProductId.Value);
          
          // A recipe with both ProductId and IngredientId set lands in both dictionaries and is
          // handled by each loop where no snapshot removed it.
          var ingredientsIdList = recipeForProductWithRecipeItems.Where(t => t.IngredientId != null)
             .ToDictionary(t => t.IngredientId.Value);
          
          // Удаляем все продукты, продукты полуфабрикаты, которые уже имеют снэпшот

          var existingRecipeSnapshots = await dbContext.RecipeSnapshoots.ToListAsync();
          
          // Для продуктов
          foreach (var recipeSnapshot in existingRecipeSnapshots.Where(t=>t.ProductId.HasValue))
          {
             // Remove on a missing key only returns false. For example, recipes for products 1, 2
             // and 3 with snapshots for 2 and 7 leave products 1 and 3 to snapshot.
             productsIdList.Remove(recipeSnapshot.ProductId.Value);
          }
          
          //Для продуктов-полуфабрикатов
          foreach (var recipeSnapshot in existingRecipeSnapshots.Where(t=>t.IngredientId.HasValue))
          {
             ingredientsIdList.Remove(recipeSnapshot.IngredientId.Value);
          }
          
          // The key is discarded because the recipe carries the same ProductId.
          foreach (var (_,recipe) in productsIdList)
          {
             // DateTime.Now is read at construction, so each snapshot gets local server time at
             // its own creation.
             var presentation = new RecipePresentation(
                DateTime.Now,
                writeOffMethod: recipe.WriteOffMethod,
                productId: recipe.ProductId,
                ingredientId: recipe.IngredientId,
                portionYield: recipe.PortionYield,
                recipeItems: recipe.RecipeItems.Select(item => new RecipeItemPresentation(
                   id: item.Id,
                   quantityInPackaging: item.QuantityInPackaging,
                   coldPreparationLoss: item.ColdPreparationLoss,
                   hotPreparationLoss: item.HotPreparationLoss,
                   gross: item.Gross,
                   net: item.Net,
                   yield: item.Yield,
                   recipeId: item.RecipeId,
                   ingredientId: item.IngredientId
                ))
             );
             await service.CreateRecipeSnapShoot(presentation);
          }
          
          // Same mapping as above, for recipes keyed by ingredient id.
          foreach (var (_,recipe) in ingredientsIdList)
          {
             var presentation = new RecipePresentation(
                DateTime.Now,
                writeOffMethod: recipe.WriteOffMethod,
                productId: recipe.ProductId,
                ingredientId: recipe.IngredientId,
                portionYield: recipe.PortionYield,
                recipeItems: recipe.RecipeItems.Select(item => new RecipeItemPresentation(
                   id: item.Id,
                   quantityInPackaging: item.QuantityInPackaging,
                   coldPreparationLoss: item.ColdPreparationLoss,
                   hotPreparationLoss: item.HotPreparationLoss,
                   gross: item.Gross,
                   net: item.Net,
                   yield: item.Yield,
                   recipeId: item.RecipeId,
                   ingredientId: item.IngredientId
                ))
             );
             await service.CreateRecipeSnapShoot(presentation);
          }
          // One save on this scope's context after both loops.
          await dbContext.SaveChangesAsync();
      }
   }
}
