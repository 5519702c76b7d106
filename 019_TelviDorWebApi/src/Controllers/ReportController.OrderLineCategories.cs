/*
 * Two POST endpoints build category reports from order lines, and both check the caller's role the
 * same way. The first filters order lines by branch, date and warehouse. It then groups them in
 * the database by the product's first-level category and by product. The second counts return rows
 * per product in two groupings and reads all category titles. It loads filtered order lines into
 * memory, joins them to those counts, sums per product, and groups by a category field of the
 * product. In both endpoints, callers who are not admins get every ReturnQuantity set to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        /// <summary>
        /// Sums ordered quantities per product inside each first-level category of the product. The
        /// result can be narrowed to a single category id.
        /// </summary>
        [HttpPost]
        [Authorize]
        [Route("categories")]
        public async Task<ReportCategoryRoot> Categories(CategoryReportQuery categoryReportQuery)
        {
            // Stays an IQueryable, so each filter below only adds to one database query, which
            // runs at the ToList calls at the end.
            IQueryable<Domain.Entities.OrderLine> groupedProducts = dbContext.OrderLines.Include(l => l.Order).Include(l => l.Product);
            //filter
            if (categoryReportQuery.BranchIdList != null && categoryReportQuery.BranchIdList.Count() > 0)
            {
                // A null or empty BranchIdList means no branch filter.
                groupedProducts = groupedProducts.Where(l => categoryReportQuery.BranchIdList.Contains(l.Order.BranchId));
            }

            // Both dates must be set and FromDate must come strictly before ToDate. Otherwise the
            // date filter is left out entirely, for example when FromDate equals ToDate.
            if (categoryReportQuery.FromDate > DateTime.MinValue && categoryReportQuery.ToDate > DateTime.MinValue && categoryReportQuery.FromDate < categoryReportQuery.ToDate)
            {
                // Both bounds are inclusive and compare the full order timestamp.
                groupedProducts = groupedProducts.Where(l => l.Order.OrderDate >= categoryReportQuery.FromDate && l.Order.OrderDate <= categoryReportQuery.ToDate);
            }

            if (categoryReportQuery.WarehousesIdList != null && categoryReportQuery.WarehousesIdList.Count() > 0)
            {
                // As with branches, a null or empty list applies no warehouse filter.
                groupedProducts = groupedProducts.Where(l => categoryReportQuery.WarehousesIdList.Contains(l.Order.WarehouseId));
            }

            // Each group's key is the product's FirstLevelCategory, and its title is looked up in
            // Categories by that id. Inside a group, lines are grouped again by product: Quantity
            // sums the line quantities, and Order is the order of one line in that product group.
            // Categories whose product quantities total 0 or less are dropped. For example, lines
            // of 3 and -3 units give a total of 0, so that category is dropped.
            var groupedCategories = groupedProducts.GroupBy(p => p.Product.FirstLevelCategory, gl => gl, (k, g) => new CategoryGrouped()
            {
                CategoryId = k,
                CategoryTitle = dbContext.Categories.FirstOrDefault(c => c.Id == k).Title,
                Products = g.GroupBy(l => l.Product, gl => gl, (k, g) => new ProductGroupedInCategory()
                {
                    Product = k,
                    Quantity = g.Sum(l => l.Quantity),
                    Order = g.Select(o => o.Order).FirstOrDefault()
                })
                   .ToList()

            }).Where(g => g.Products.Sum(p => p.Quantity) > 0);
            // The role check decides whether return quantities may be shown. The re-projection
            // below keeps every other field.
            var isAdmin = TelvidorRoles.IsRoleAdmin(AvdUser.Role);
            if (!isAdmin)
                groupedCategories = groupedCategories.Select(g =>
                    new CategoryGrouped
                    {
                        CategoryId = g.CategoryId,
                        CategoryTitle = g.CategoryTitle,
                        Products = g.Products.Select(p => new ProductGroupedInCategory
                        {
                            Product = p.Product,
                            Order = p.Order,
                            OrderQuantity = p.OrderQuantity,
                            Quantity = p.Quantity,
                            ReturnQuantity = 0
                        }).ToList()
                    }
                    );
            // A GroupId of -1 returns every category. Any other value keeps only the category
            // whose id equals GroupId, which may give an empty list.
            if (categoryReportQuery.GroupId == -1)
            {
                return new ReportCategoryRoot()
                {
                    Categories = groupedCategories.ToList()
                };
            }

            return new ReportCategoryRoot()
            {
                Categories = groupedCategories.Where(g => g.CategoryId == categoryReportQuery.GroupId).ToList()
            };
        }
        
        /// <summary>
        /// Returns order quantities and return counts per product, grouped by category. The
        /// products are picked by the order's warehouse first-level category and by a date range,
        /// and GroupId narrows that category set.
        /// </summary>
        [HttpPost]
        [Authorize]
        [Route("categories2")]
        public async Task<CategoryGroupedRoot> Categories2(CategoryReportQuery categoryReportQuery)
        {
            // Both groupings below read from this return-line query, and each runs as its own
            // database query.
            IQueryable<Domain.Entities.OrderReturnLine> orderReturns = dbContext.OrderReturnLines.Include(l => l.OrderReturn);
            // Keyed by product and the return's WarehouseFirstLevelCategoryId. ReturnQuantity
            // counts return rows, not units, and Product is a new object carrying only the id.
            // That object stands for the group in the join and the reference grouping below.
            List<ProductGroupedInCategory> groupedReturnProducts = await orderReturns.GroupBy(p => new
            {
                p.ProductId,
                FLCId = p.OrderReturn.WarehouseFirstLevelCategoryId
            }, gl => gl, (k, g) => new ProductGroupedInCategory()
            {
                Product = new Domain.Entities.Product() { Id = k.ProductId },
                ReturnQuantity = g.Count(),
                WarehouseFirstLevelCategoryId = k.FLCId,
                Order = g.Select(o => o.OrderReturn).FirstOrDefault()
            }).ToListAsync();


            // The same count, keyed instead by the FirstLevelCategoryId of the returned order.
            // Order lines fall back to these counts when their warehouse category differs from
            // GroupId.
            List<ProductGroupedInCategory> groupedReturnProducts2 = await orderReturns.GroupBy(p => new
            {
                p.ProductId,
                FLCId = p.OrderReturn.Order.FirstLevelCategoryId
            }, gl => gl, (k, g) => new ProductGroupedInCategory()
            {
                Product = new Domain.Entities.Product() { Id = k.ProductId },
                ReturnQuantity = g.Count(),
                FirstLevelCategoryId = k.FLCId,
                Order = g.Select(o => o.OrderReturn).FirstOrDefault()
            }).ToListAsync();
            // All category titles, keyed by id. The final grouping indexes this dictionary, so
            // every grouping key must be a category id in it.
            Dictionary<int, string> categories =
                await dbContext.Categories.ToDictionaryAsync(c => c.Id, c => c.Title);

            // The Where calls below only wrap this sequence, and it is enumerated when the
            // order-line query uses it as a Contains list.
            IEnumerable<int> categoriesIdList = categories.Keys;

            // A GroupId of three digits, or of six or more digits, matches none of the branches,
            // so every category id stays in the list.
            if (categoryReportQuery.GroupId > 0)
            {
                // The number of decimal digits in GroupId picks the category level: one digit
                // matches that id, two digits take five-digit ids in the GroupId*1000 range, four
                // digits take ids of six or more digits in the GroupId*100 range, five digits match
                // that id.
                if (categoryReportQuery.GroupId.ToString().Length == 1)
                {
                    categoriesIdList = categoriesIdList.Where(c => c == categoryReportQuery.GroupId);
                }
                else if (categoryReportQuery.GroupId.ToString().Length == 2)
                {
                    // Example: GroupId 12 keeps ids strictly between 12000 and 13000, which the
                    // length filter keeps as five-digit ids.
                    categoriesIdList = categoriesIdList.Where(c => c > categoryReportQuery.GroupId * 1000
                    && c < (1000 * (categoryReportQuery.GroupId + 1))
                    ).Where(c => c.ToString().Length > 3 && c.ToString().Length < 6);
                }
                else if (categoryReportQuery.GroupId.ToString().Length == 5)
                {
                    categoriesIdList = categoriesIdList.Where(c => c == categoryReportQuery.GroupId && c.ToString().Length == 5);
                }
                else if (categoryReportQuery.GroupId.ToString().Length == 4)
                {
                    // Example: GroupId 1234 keeps ids strictly between 123400 and 123500, then only
                    // those longer than five digits.
                    categoriesIdList = categoriesIdList.Where(c => c > categoryReportQuery.GroupId * 100
                    && c < (100 * (categoryReportQuery.GroupId + 1))
                    ).Where(c => c.ToString().Length > 5);
                }
            }
            else
            {
                // A GroupId of zero or less, including -1, keeps only the ids below 100.
                categoriesIdList = categoriesIdList.Where(c => c < 100);
            }

            // Only the date part of AllDaysFrom is used, defaulting to 1 January 1900. The
            // resulting unspecified-kind value is treated as local time when it is converted to
            // UTC.
            DateTime allDaysFrom = new DateTime(categoryReportQuery.AllDaysFrom?.Year ?? 1900,
                categoryReportQuery.AllDaysFrom?.Month ?? 1,
                categoryReportQuery.AllDaysFrom?.Day ?? 1).ToUniversalTime();
            // Only the date part of AllDaysTo is kept, so the upper bound is midnight at the start
            // of that day. It defaults to 29 December 3000 and is converted to UTC the same way.
            DateTime allDaysTo = new DateTime(categoryReportQuery.AllDaysTo?.Year ?? 3000,
                categoryReportQuery.AllDaysTo?.Month ?? 12,
                categoryReportQuery.AllDaysTo?.Day ?? 29).ToUniversalTime();

            // The filtered order lines are read from the database first, then joined in memory to
            // groupedReturnProducts and groupedReturnProducts2; DefaultIfEmpty leaves p or p2 null
            // when no return matches, and that line counts 0 returned. Each line carries the matched
            // return row's Product, so a product's returns count each matched row once, however
            // many of its lines match it; Product is replaced by the stored product below.
            List<ProductGroupedInCategory> groupedProducts = (from l in await dbContext.OrderLines
                        .AsNoTracking()
                        .Include(l => l.Order)
                        .Include(l => l.Product)
                        .Where(l => l.Order.IsTemporary == false
                        && l.Name != "تخفیف" && l.Name != ""
                        && categoriesIdList.Contains((l.Order.WarehouseFirstLevelCategoryId))
                        && (categoryReportQuery.WarehousesIdList == null || categoryReportQuery.WarehousesIdList.Contains(l.Order.WarehouseId))
                        && l.Order.OrderDate >= allDaysFrom
                        && l.Order.OrderDate <= allDaysTo).ToListAsync()
                                                                    from p in groupedReturnProducts
                                                                        .Where(p => p.WarehouseFirstLevelCategoryId == l.Order.WarehouseFirstLevelCategoryId && p.Product.Id == l.ProductId).DefaultIfEmpty()
                                                                    from p2 in groupedReturnProducts2
                        .Where(p2 => p2.FirstLevelCategoryId == l.Order.FirstLevelCategoryId && p2.Product.Id == l.ProductId).DefaultIfEmpty()
                                                                    select new ProductGroupedInCategory
                                                                    {
                                                                        // Each grouping has at most one row per product and
                                                                        // category, so every order line yields exactly one
                                                                        // row here. Lines whose order's
                                                                        // WarehouseFirstLevelCategoryId equals GroupId take
                                                                        // p, and all others take p2. For example, if product
                                                                        // 5 has lines of 2 and 3 units that both match one p
                                                                        // row with count 4, the grouped result is Quantity
                                                                        // 5, OrderQuantity 5 and ReturnQuantity 4.
                                                                        ProductId = l.ProductId,
                                                                        OrderQuantity = l.Quantity,
                                                                        ReturnQuantity = l.Order.WarehouseFirstLevelCategoryId == categoryReportQuery.GroupId ? p?.ReturnQuantity ?? 0 : p2?.ReturnQuantity ?? 0,
                                                                        Product = l.Order.WarehouseFirstLevelCategoryId == categoryReportQuery.GroupId ? p?.Product : p2?.Product
                                                                    })
              .GroupBy(k => k.ProductId, gl => gl, (k, g) => new ProductGroupedInCategory()
              {
                  ProductId = k,
                  Quantity = g.Sum(l => l.OrderQuantity),
                  OrderQuantity = g.Sum(l => l.OrderQuantity),
                  ReturnQuantity = g.Where(p => p.Product != null).GroupBy(p => p.Product).Sum(r => r.First().ReturnQuantity)
              }).ToList();



            // For non-admins, ReturnQuantity is set to 0 after summing. Quantity and OrderQuantity
            // are kept.
            var isAdmin = TelvidorRoles.IsRoleAdmin(AvdUser.Role);
            if (!isAdmin)
                groupedProducts = groupedProducts.Select(g =>
                    new ProductGroupedInCategory()
                    {
                        ProductId = g.ProductId,
                        Product = g.Product,
                        Order = g.Order,
                        OrderQuantity = g.OrderQuantity,
                        Quantity = g.Quantity,
                        ReturnQuantity = 0
                    }).ToList();
            // Loads the stored products for the ids in the report with a single query, using the
            // in-memory id list as its Contains filter.
            Dictionary<int, Domain.Entities.Product> productsDict = await dbContext.Products.Where(p => groupedProducts.Select(p => p.ProductId).Contains(p.Id)).ToDictionaryAsync(p => p.Id, p => p);
            foreach (ProductGroupedInCategory productGroupedInCategory in groupedProducts)
            {
                // Replaces the per-product Product object, which is the unset default after
                // grouping, with the loaded entity. The category grouping below reads that
                // entity's category fields.
                productGroupedInCategory.Product = productsDict[productGroupedInCategory.ProductId];
            }
            // The categories used here come from the product entity, not from the order fields
            // that filtered the lines. So a product can appear under a category outside
            // categoriesIdList.
            if (categoryReportQuery.GroupId == -1) //group by first level category
            {
                return new CategoryGroupedRoot()
                {
                    Categories = groupedProducts.GroupBy(p => p.Product.FirstLevelCategory).Select(t => new CategoryGrouped()
                    {
                        CategoryTitle = categories[t.Key],
                        CategoryId = t.Key,
                        Products = t.Select(f => f).ToList()
                    }).ToList()
                };
            }
            ////group by warehouse first level category
            return new CategoryGroupedRoot()
            {
                Categories = groupedProducts.GroupBy(p => p.Product.WarehouseFirstLevelCategory).Select(t => new CategoryGrouped()
                {
                    CategoryTitle = categories[t.Key],
                    CategoryId = t.Key,
                    Products = t.Select(f => f).ToList()

                }).ToList()
            };
        }
    }

}
