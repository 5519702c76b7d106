/*
 * Recomputes the stored self price of combo products as the sum of each combo item's self price
 * times its count, then saves the changes. One method starts from changed combo item ids and
 * updates the combos that contain them. The other starts from combo product ids and recomputes
 * those directly. Both group ProductComboItems by ProductId in the database, set SelfPrice on
 * tracked Product entities and commit once with SaveChangesAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Extensions
{
    public static partial class DbContextExtensions
    {
        public static async Task UpdateCombosSelfPriceByComboItems(this DbContextBase dbContext, IEnumerable<int> comboItems)
        {
            // Only rows whose ComboItemId is in comboItems enter each sum; e.g. two of item A at 3
            // plus one of item B at 5 gives 2*3 + 1*5 = 11.
            var productsCostSum = await dbContext.ProductComboItems
                .Where(t => comboItems.Contains(t.ComboItemId))
                .Select(t => new {ProductId = t.ProductId, SelfPrice = t.ComboItem.SelfPrice * t.Count})
                .GroupBy(x => x.ProductId)
                .Select(g => new
                {
                    ProductId = g.Key,
                    NewSelfPrice = g.Sum(x => x.SelfPrice)
                }).ToListAsync();
            foreach (var item in productsCostSum)
            {
                // Combos whose own id appears among the passed item ids are left unchanged.
                if (comboItems.Contains(item.ProductId)) continue;
                var combo = await dbContext.Products.FindAsync(item.ProductId);
                combo.SelfPrice = item.NewSelfPrice;
            }
            await dbContext.SaveChangesAsync();
        }
        
        public static async Task UpdateCombosSelfPrice(this DbContextBase dbContext, IEnumerable<int> productsId)
        {
            var productsCostSum  = await dbContext.ProductComboItems
                .Where(t => productsId.Contains(t.ProductId))
                .Select(t => new {ProductId = t.ProductId, SelfPrice = t.ComboItem.SelfPrice * t.Count})
                .GroupBy(x => x.ProductId)
                .Select(g => new
                {
                    ProductId = g.Key,
                    NewSelfPrice = g.Sum(x => x.SelfPrice)
                }).ToDictionaryAsync(t => t.ProductId, t => t.NewSelfPrice);
            foreach (var o in productsId)
            {
                // A product with no combo rows is absent from the dictionary, so newSelfPrice
                // stays 0 and that product's self price is set to 0.
                var found = productsCostSum.TryGetValue(o, out decimal newSelfPrice);
                var product = await dbContext.Products.FindAsync(o);
                product.SelfPrice = newSelfPrice;
                
            }
            await dbContext.SaveChangesAsync();
        }
    }
}
