/*
 * Applies a full menu snapshot from the cloud to the local database, then tells every connected
 * client to reload its menu. HandleWebEvnovikMenu runs the steps in a fixed order: categories,
 * then printers, then products, combo contents, combo recalculation and favourites. Each step
 * depends on keys saved by an earlier one. Every helper shares one DbContext, so changes tracked
 * in one step are written by whichever SaveChangesAsync runs next. For example, photo rows set up
 * by HandleProductPhoto are written with the products.
 */
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Websocket;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.WebApi.Hubs;
using Telvidor.Application.Common.Services;
using Telvidor.Application.Extensions;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities.Common;
using TelviDor.Shared.Enumerations;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Mapper;

namespace TelviDor.WebApi.Services
{
	/// <summary>
	/// The updateImage flag decides whether existing categories and products download their
	/// pictures again; new products fetch a picture whenever a URL is given.
	/// </summary>
	public interface IWebEvnovikMenuService
	{
		Task HandleWebEvnovikMenu(WebEvnovikMenu menu, bool updateImage);
	}

	public class WebEvnovikMenuService : IWebEvnovikMenuService
	{
		private readonly ILogger<WebEvnovikMenuService> _logger;
		private readonly IMemoryCache _memoryCache;
		private readonly IHubContext<CommonHub> _hubContext;
		private readonly IImageService _imageService;
		private readonly IApplicationStateProvider _applicationStateProvider;
		/// <summary>
		/// One context serves every helper, so the order of SaveChangesAsync calls decides when
		/// tracked changes reach the database.
		/// </summary>
		private readonly TelviDorDbContext _dbContext;


		public WebEvnovikMenuService(
			ILogger<WebEvnovikMenuService> logger,
			IMemoryCache memoryCache,
			IHubContext<CommonHub> hubContext,
			IImageService imageService,
			IApplicationStateProvider applicationStateProvider,
			TelviDorDbContext dbContext)
		{
			_logger = logger;
			_memoryCache = memoryCache;
			_hubContext = hubContext;
			_imageService = imageService;
			_applicationStateProvider = applicationStateProvider;
			_dbContext = dbContext;
		}

		public async Task HandleWebEvnovikMenu(WebEvnovikMenu menu, bool updateImage)
		{
			// Categories are projected into WebsocketCategory so that HandleCategories can copy
			// them with WebsocketMapper.Set.
			var categories = menu.Categories.Select(t => new WebsocketCategory(t.Id, t.Title, t.Priority, t.ProductsPerRow,
				t.ParentCategoryId, t.IsDeleted, t.InSale, t.Image, t.SyncId, t.ParentCategorySyncId)).ToList();
			// Categories are saved before products, so that categories new in this snapshot have
			// Ids for the lookup below.
			await HandleCategories(categories, updateImage);

			// The returned map holds only printers that are not deleted, keyed by SyncId; products
			// are linked to printers through it.
			var printers = await HandlePrinters(menu.Printers);

			var categoriesDict = await _dbContext.ProductCategories.AsNoTracking().Select(t => new { t.SyncId, t.Id }).ToDictionaryAsync(t => t.SyncId, t => t.Id);
			// Only warehouses the cloud knows (ArticulId > 0) can be named by a product; local ones all
			// have ArticulId 0 and are left out.
			var warehouses = await _dbContext.Warehouses.Where(t => t.ArticulId > 0).ToDictionaryAsync(t => t.ArticulId);
			// Products are loaded with tracking, so edits made to a matched product are written at
			// the save after the loop without an explicit Update.
			var localProducts = await _dbContext.Products.ToListAsync();
			// This untracked snapshot of printer links is compared against the web list; removing
			// entries from it marks those rows for deletion.
			var productPrinters = await _dbContext.ProductPrinterPlaces.AsNoTracking().ToListAsync();

			var newProducts = new List<Product>();
			var oldProducts = new List<Product>();

			// In call-center or takeout mode, warehouses are never assigned to products.
			var isCallCenterOrDelivery = _applicationStateProvider.IsCallCenter || _applicationStateProvider.SynchronizationType == SynchronizationType.Takeout;

			foreach (var webProduct in menu.Products)
			{
				// A product whose category SyncId is unknown is logged and skipped before any
				// field of it is touched.
				if (!categoriesDict.ContainsKey(webProduct.ProductCategorySyncId))
				{
					_logger.LogError("Категория с SyncId {SyncId} не найдена после обработки!", webProduct.ProductCategorySyncId);
					continue;
				}

				var productCategoryId = categoriesDict[webProduct.ProductCategorySyncId];
				// A match is searched by SyncId first, then by ArticulId equal to the cloud Id; if
				// neither matches, a new Product with Id 0 is used.
				var foundProduct = localProducts.Find(t => t.SyncId.HasValue && t.SyncId == webProduct.SyncId)
				                   ?? localProducts.Find(t => t.ArticulId == webProduct.Id)
				                   ?? new Product();
				WebsocketMapper.Map(webProduct, foundProduct);

				// A product counts as new when it still has no database Id after mapping.
				var isNew = foundProduct.Id == 0;
				Warehouse warehouse = null;
				// The cloud warehouse number is translated to the local key. For example,
				// WarehouseId 7 finds the warehouse with ArticulId 7 and stores that warehouse's
				// own Id.
				if (!isCallCenterOrDelivery && webProduct.WarehouseId > 0)
				{
					if (!warehouses.ContainsKey(webProduct.WarehouseId))
					{
						_logger.LogError($"Склад с ArticulId {webProduct.WarehouseId} не найден");
						continue;
					}

					warehouse = warehouses[webProduct.WarehouseId];
					foundProduct.WarehouseId = warehouse.Id;
				}

				foundProduct.ProductCategoryId = productCategoryId;
				if (isNew)
				{
					// A new product gets a photo only when a URL is given and the image service
					// returns a path.
					if (!string.IsNullOrWhiteSpace(webProduct.Image))
					{
						var (image, imageHash) = await _imageService.SaveImageFromUrl(webProduct.Image);
						if (image != null)
						{
							foundProduct.ProductPhotos = new List<ProductPhoto> { new ProductPhoto { PhotoPath = image } };
							foundProduct.ImageHash = imageHash;
						}
					}

					// Printer Ids in the product that are not in the map, because they are deleted
					// or unknown, are dropped without a message.
					foundProduct.ProductPrinterPlaces = printers.Where(t => webProduct.PrintersId.Contains(t.Key))
						.Select(t => new ProductPrinterPlace { PrinterPlace = printers[t.Key] }).ToList();

					newProducts.Add(foundProduct);
				}
				else
				{
					if (updateImage)
					{
						// HandleProductPhoto returns null when the URL is empty or the download
						// fails, so ImageHash is cleared in those cases.
						foundProduct.ImageHash =
							await HandleProductPhoto(foundProduct.Id, webProduct.Image);
					}

					// Both sides are compared as sorted local Ids. For example, web printers
					// mapped to [5,3] become [3,5]; if the stored links are also [3,5], nothing is
					// rewritten, and otherwise every link of the product is replaced.
					var printerIds = printers.Where(t => webProduct.PrintersId.Contains(t.Key)).Select(t => t.Value.Id).ToList().OrderBy(t => t).ToList();
					var productPrinterIds = productPrinters.Where(t => t.ProductId == foundProduct.Id).Select(t => t.PrinterPlaceId).OrderBy(t => t).ToList();
					if (printerIds.SequenceEqual(productPrinterIds) is false)
					{
						_dbContext.ProductPrinterPlaces.RemoveRange(productPrinters.Where(t => t.ProductId == foundProduct.Id));
						_dbContext.ProductPrinterPlaces.AddRange(printers.Where(t => webProduct.PrintersId.Contains(t.Key))
							.Select(t => new ProductPrinterPlace { PrinterPlace = printers[t.Key], ProductId = foundProduct.Id }).ToList());
					}
					oldProducts.Add(foundProduct);
				}
			}

			// Only new products need AddRange; existing ones, their printer links and their photo
			// rows are already tracked and are written by this save.
			_dbContext.Products.AddRange(newProducts);
			await _dbContext.SaveChangesAsync();

			// Combo contents are written after the products are saved, because every product, including
			// combo parts new in this snapshot, must already have an Id in the lookup; and before the
			// combos are recalculated and clients are told to reload.
			await HandleComboItems(menu.Products);

			// The query is lazy and runs after the save, so the Ids of new combo products are
			// already filled in; every combo product in the snapshot is recalculated.
			var comboMainProductsIds = newProducts.Concat(oldProducts).Where(t => t.IsCombo).Select(t => t.Id);
			if (comboMainProductsIds.Any())
			{
				await _dbContext.RecalculateComboByMainProductsId(comboMainProductsIds);
			}

			// A null list leaves the stored favourites as they are, while an empty list clears
			// them all.
			if (menu.FavouriteProducts != null)
			{
				await HandleFavouriteProducts(menu.FavouriteProducts);
			}

			// The broadcast is sent only after every save above has finished.
			await _hubContext.Clients.All.SendAsync("ReloadMenu");
		}

		/// <summary>
		/// Works in two passes. The first pass creates or updates every category and saves, so that
		/// new categories get Ids. The second pass points each child at its parent's Id and saves
		/// again. A parent is resolved only when it appears in the same snapshot.
		/// </summary>
		private async Task HandleCategories(List<WebsocketCategory> websocketCategories, bool updateImage)
		{
			var categoryMap = new Dictionary<Guid, ProductCategory>();

			var localCategories = await _dbContext.ProductCategories.ToListAsync();
			foreach (var wsCategory in websocketCategories)
			{
				var foundCategory = localCategories.FirstOrDefault(t => t.SyncId == wsCategory.SyncId) 
				                    ?? localCategories.FirstOrDefault(t => t.ArticulId == wsCategory.Id) 
				                    ?? new ProductCategory();
				// The local Id is kept across Set, so whatever the mapper writes to Id, the row
				// keeps its database key.
				var id = foundCategory.Id;
				WebsocketMapper.Set(wsCategory, foundCategory);
				foundCategory.Id = id;

				if (updateImage)
				{
					// When updateImage is set, every category, new ones included, has its old file
					// deleted and a fresh download stored as returned.
					_imageService.DeleteImages(new[] { foundCategory?.Image });
					var (image, imageHash) = await _imageService.SaveImageFromUrl(wsCategory.Image);
					foundCategory.Image = image;
					foundCategory.ImageHash = imageHash;
				}

				if (foundCategory.Id == 0)
				{
					_dbContext.ProductCategories.Add(foundCategory);
				}

				// The map is keyed by cloud SyncId; if a SyncId repeats, the later category
				// overwrites the earlier entry.
				categoryMap[wsCategory.SyncId.Value] = foundCategory;
			}

			await _dbContext.SaveChangesAsync();

			foreach (var wsCategory in websocketCategories)
			{
				if (wsCategory.ParentCategorySyncId.HasValue)
				{
					if (categoryMap.TryGetValue(wsCategory.ParentCategorySyncId.Value, out var parentCategory))
					{
						var category = categoryMap[wsCategory.SyncId.Value];
						category.ParentCategoryId = parentCategory.Id;
					}
				}
			}

			await _dbContext.SaveChangesAsync();
		}

		/// <summary>
		/// Each printer is looked up by SyncId. A deleted printer is removed if it exists locally
		/// and skipped otherwise, and is never put in the map. The others are created or updated
		/// and mapped. A SyncId that repeats in the input makes Dictionary.Add throw.
		/// </summary>
		private async Task<Dictionary<Guid, PrinterPlace>> HandlePrinters(IEnumerable<WebEvnovikPrinter> webEvnovikPrinters)
		{
			var printerMap = new Dictionary<Guid, PrinterPlace>();

			foreach (var webEvnovikPrinter in webEvnovikPrinters)
			{
				var printer = await _dbContext.PrinterPlaces.FirstOrDefaultAsync(x => x.SyncId == webEvnovikPrinter.SyncId);
				if (printer == null && webEvnovikPrinter.IsDeleted)
				{
					continue;
				}
				
				if (printer != null && webEvnovikPrinter.IsDeleted)
				{
					_dbContext.PrinterPlaces.Remove(printer);
					continue;
				}

				// A new printer is attached to the context at once, so the save below gives it an
				// Id.
				printer ??= _dbContext.PrinterPlaces.Add(new PrinterPlace()).Entity;
				printer.SyncId = webEvnovikPrinter.SyncId;
				printer.Title = webEvnovikPrinter.Title;
				printer.PrinterName = webEvnovikPrinter.PrinterName;
				printerMap.Add(printer.SyncId, printer);
			}

			// Saving here fills in the Ids that the product loop reads through t.Value.Id.
			await _dbContext.SaveChangesAsync();

			return printerMap;
		}

		private async Task HandleComboItems(IEnumerable<WebEvnovikProduct> webEvnovikProducts)
		{
			// Products made here keep a null SyncId (Product.SyncId has no default) and cannot be named
			// by the cloud; they are left out.
			var productsDict = await _dbContext.Products
				.Where(t => t.SyncId != null)
				.Select(t => new { t.SyncId, t.Id })
				.ToDictionaryAsync(t => t.SyncId, t => t.Id);
			// For each combo product in the snapshot, its stored parts are replaced by the
			// snapshot's parts. The combo and every part must resolve through the SyncId lookup; a
			// missing key makes the indexer throw.
			foreach (var webProduct in webEvnovikProducts.Where(t => t.IsCombo))
			{
				var productId = productsDict[webProduct.SyncId];
				var productComboItems = await _dbContext.ProductComboItems
					.Where(t => t.ProductId == productId)
					.ToListAsync();

				_dbContext.ProductComboItems.RemoveRange(productComboItems);
				_dbContext.ProductComboItems.AddRange(webProduct.ComboItems.Select(t => new ProductComboItem
				{
					ProductId = productId,
					ComboItemId = productsDict[t.ComboProductSyncId],
					Count = t.Count
				}));
			}

			await _dbContext.SaveChangesAsync();
			// The cached "ComboItem" entry is removed after saving, so that the next read loads
			// the new combo contents.
			_memoryCache.Remove("ComboItem");
		}

		/// <summary>
		/// Only the first photo row of the product is used. Its file is deleted before the new
		/// download, so a failed download leaves the row pointing at the deleted path and returns
		/// null. Nothing is saved here; the caller's save writes the row.
		/// </summary>
		private async Task<string> HandleProductPhoto(int productId, string imageUrl)
		{
			var productPhoto = await _dbContext.ProductPhotos.FirstOrDefaultAsync(x => x.ProductId == productId);
			if (productPhoto != null)
			{
				_imageService.DeleteImages(new[] { productPhoto.PhotoPath });
			}

			if (string.IsNullOrWhiteSpace(imageUrl))
			{
				return null;
			}

			var (image, imageHash) = await _imageService.SaveImageFromUrl(imageUrl);
			if (image == null)
			{
				return null;
			}

			if (productPhoto == null)
			{
				productPhoto = new ProductPhoto { ProductId = productId, PhotoPath = image };
				_dbContext.ProductPhotos.Add(productPhoto);
			}
			else
			{
				productPhoto.PhotoPath = image;
				// The photo row is marked Modified explicitly, so the path change is written even
				// though the row was read through a tracked query.
				_dbContext.Entry(productPhoto).State = EntityState.Modified;
			}

			return imageHash;
		}

		/// <summary>
		/// The favourites are replaced wholesale: all stored rows are removed and rebuilt from the
		/// snapshot. A favourite whose product SyncId is not found is logged and dropped. The
		/// removal and the new rows are written in one save.
		/// </summary>
		private async Task HandleFavouriteProducts(IEnumerable<WebEvnovikFavouriteProduct> favouriteProducts)
		{
			var favouriteProductsOld = await _dbContext.FavoriteProducts.ToListAsync();
			_dbContext.FavoriteProducts.RemoveRange(favouriteProductsOld);

			var webProductIds = favouriteProducts.Select(f => f.ProductSyncId).ToList();
			
			// One query resolves every favourite SyncId to a local Id, instead of one query per
			// favourite.
			var productsDict = await _dbContext.Products
				.Where(p => p.SyncId.HasValue && webProductIds.Contains(p.SyncId.Value))
				.Select(p => new { p.SyncId, p.Id })
				.ToDictionaryAsync(p => p.SyncId, p => p.Id);

			var existingProducts = new List<FavoriteProduct>();
			foreach (var favouriteProduct in favouriteProducts)
			{
				if (!productsDict.TryGetValue(favouriteProduct.ProductSyncId, out var productId))
				{
					_logger.LogError("Favorite product not found. ArticulId: {ProductId}", favouriteProduct.ProductId);
					continue;
				}

				existingProducts.Add(new FavoriteProduct { ProductId = productId, Priority = favouriteProduct.Priority });
			}

			await _dbContext.FavoriteProducts.AddRangeAsync(existingProducts);
			await _dbContext.SaveChangesAsync();
		}
	}
}
