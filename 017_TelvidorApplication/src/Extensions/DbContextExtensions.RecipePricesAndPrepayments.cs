using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Extensions
{
    public static partial class DbContextExtensions
    {
        public static async Task<IEnumerable<SemiProductIngredient>> GetEntityRecipeWithAverageSelfPrices(
            this TelviDorDbContext dbContext,
            int ingredientId)
        {
            var list = await dbContext.Recipes.Where(t => t.RecipeItems.Any(ri=>ri.IngredientId == ingredientId))
                .Where(t => t.IngredientId.HasValue && t.Ingredient.IngredientType != IngredientType.Common || t.ProductId.HasValue)
                .Select(t => new SemiProductIngredient()
                {
                    IngredientId = t.IngredientId,
                    ProductId = t.ProductId,
                    PortionYield = t.PortionYield,
                    IngredientAvgPrices = t.RecipeItems.Select(ri=> new IngredientAvgPrice(ri.IngredientId, ri.QuantityInPackaging, 0)),
                }).ToListAsync();

            // Prices are fetched in one query for all distinct ingredients across every matched
            // recipe, not once per recipe.
            var ingredientIds = list.SelectMany(t => t.IngredientAvgPrices).Select(t => t.IngredientId).Distinct();
            var avgPrices = await dbContext.GetAverageIngredientPricesAsync(ingredientIds);
            foreach(var item in list)
            {
                foreach(var ingredientAvgPrice in item.IngredientAvgPrices)
                {
                    // An ingredient with no average price keeps the 0 it was given in the
                    // projection.
                    if(avgPrices.TryGetValue(ingredientAvgPrice.IngredientId, out var avgPrice))
                    {
                        ingredientAvgPrice.AveragePrice = avgPrice;
                    }
                }
            }
            return list;
        }

        public static async ValueTask<List<PreOrderPrePaymentGetDto>> GetOrderPreorderPrepayments(this TelviDorDbContext dbContext, int orderId)
        {
            // If the order has no pre-order, this returns an empty list without querying
            // prepayments.
            if (await dbContext.PreOrders.AnyAsync(x => x.OrderId == orderId))
            {
                // Only paid prepayments are returned, as filtered by OnlyPayed.
                return await OnlyPayed(dbContext.PrePayments.Where(f => f.PreOrder.OrderId == orderId))
                    .Select(t => new PreOrderPrePaymentGetDto(t.Id, t.PaymentAmount, t.PaymentMethodId, t.PaymentMethod.Title, t.CreatedAt, t.PreOrderId, t.PaymentMethod.Type, t.PaymentMethod.GuidId))
                    .ToListAsync();
            }
            else
            {
                return new List<PreOrderPrePaymentGetDto>();
            }
        }

#if false // another version of this query (fields of another program) (prepayment data type of another program); DbContextExtensions.PaymentData.cs has ToPaymentData
        public static async Task<IEnumerable<IPaymentData>> WithPaymentAsync(this TelviDorDbContext dbContext, IEnumerable<OrderPayment> orderPayments)
        {
            // The orderPayments sequence is enumerated three times here, so it should be a
            // materialized collection.
            var ids = orderPayments.Select(t => t.PaymentMethodId).ToArray();

            var dict = await dbContext.PaymentMethods
                .Where(t => ids.Contains(t.Id))
                .Select(t => new
                {
                    t.Id,
                    t.Title,
                    t.GuidId,
                    t.Type
                })
                .ToDictionaryAsync(t => t.Id);
            List<PrePaymentData> prePaymentDatas = new List<PrePaymentData>(orderPayments.Count());
            foreach (var orderPayment in orderPayments)
            {
                // The indexer throws KeyNotFoundException if a payment references a method id that
                // is not in PaymentMethods.
                var payment = dict[orderPayment.PaymentMethodId];
                prePaymentDatas.Add(new PrePaymentData()
                {
                    PaymentAmount = orderPayment.PaymentAmount,
                    PaymentMethodId = payment.Id,
                    PaymentMethodTitle = payment.Title,
                    PaymentMethodCode = payment.GuidId,
                    PaymentType = payment.Type
                });
            }

            return prePaymentDatas;
        }
#endif
    }
}
