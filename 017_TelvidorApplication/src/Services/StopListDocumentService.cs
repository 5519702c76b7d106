/*
 * Records stop-list documents and keeps a running remainder per product in the active stop list
 * rows. Creating a document adds each item's quantity to its product's active row, creating that
 * row if there is none. Cancelling subtracts the quantities again and marks the document canceled.
 * Both writes lock the affected rows in a database transaction and save the document and rows with
 * one SaveChangesAsync before committing. The two read methods only project documents into DTOs
 * for a paged list or a single detail view.
 */
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public class StopListDocumentService : IStopListDocumentService
    {
        #region Fields

        /// <summary>
        /// Shared by every method. The write methods change tracked entities, so edits to loaded
        /// stop list rows are saved by the later SaveChangesAsync without explicit Update calls.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        private readonly ILogger<StopListDocumentService> _logger;

        #endregion Fields
        public StopListDocumentService(TelviDorDbContext dbContext,
            ILogger<StopListDocumentService> logger)
        {
            _dbContext = dbContext;
            _logger = logger;
        }

        /// <summary>
        /// Both date bounds are inclusive and currentPage counts from 1, so page 3 with pageSize 20
        /// skips 40 rows and takes the next 20. ItemsCount is the total for the whole date range,
        /// not just for the returned page.
        /// </summary>
        public async Task<PaginationObject<StopListDocumentDto>> GetDocuments(DateTime fromDate, DateTime toDate, int currentPage, int pageSize)
        {
            // Products holds only the product titles; item quantities are left out of the list
            // view.
            var q = _dbContext.StopListDocuments.Where(t => t.CreatedAt >= fromDate && t.CreatedAt <= toDate)
                .Select(t => new StopListDocumentDto()
                {
                    CreatedAt = t.CreatedAt,
                    Products = t.StopListDocumentItems.Select(t => t.Product.Title),
                    WorkerId = t.WorkerId,
                    WorkerName = t.Worker.Name,
                    State = t.State,
                    Id = t.Id
                });
            var paginationObject = new PaginationObject<StopListDocumentDto>();
            paginationObject.ItemsCount = await q.CountAsync();
            paginationObject.Items = await q.Skip((currentPage - 1) * pageSize)
                .Take(pageSize)
                .AsNoTracking()
                .ToListAsync();
            return paginationObject;
        }

        /// <summary>
        /// The document is built and saved as Created in the same step that updates the stop list,
        /// so the remainder already includes it once this returns.
        /// </summary>
        public async Task<Result> CreateAndAcceptDocument(CreateStopListDocumentDto createDto, int workerId)
        {
            var document = new StopListDocument()
            {
                CreatedAt = DateTime.Now,
                State = ReadyProductDocumentState.Created,
                WorkerId = workerId,
                StopListDocumentItems = createDto.Items.Select(t => new StopListDocumentItem()
                {
                    ProductId = t.ProductId,
                    Quantity = t.Quantity,
                }).ToList()
            };
            var productsIdList = document.StopListDocumentItems.Select(x => x.ProductId).Distinct().ToList();
            // If the transaction is disposed before CommitAsync is reached, for example because
            // SaveChangesAsync throws, both the document and the remainder changes are rolled back
            // and the row locks are released.
            await using var transaction = await _dbContext.Database.BeginTransactionAsync();
            // FOR UPDATE locks the active stop list rows until the transaction commits, so two
            // documents for the same product cannot both read the old remainder and overwrite each
            // other. Only active rows are read, so an inactive row for a product leads to a
            // second, new active row.
            var stopListDict = await _dbContext.ProductsStopList.FromSqlRaw(@"
            SELECT * FROM ""ProductsStopList""
            WHERE ""ProductId"" = ANY({0}) AND ""IsActive"" = TRUE
            FOR UPDATE", productsIdList.ToArray())
           .ToDictionaryAsync(x => x.ProductId);

            // Items with the same product all hit one dictionary entry; for example two items of 3
            // and 2 portions give a new row a remainder of 5, because the first item's new row is
            // added to the dictionary and the next item adds to it.
            foreach (var item in document.StopListDocumentItems)
            {
                if (!stopListDict.TryGetValue(item.ProductId, out var productSL))
                {
                    productSL = new ProductStopList()
                    {
                        ProductId = item.ProductId,
                        IsActive = true,
                        Remainder = item.Quantity,
                        LastUpdatedAt = DateTime.Now,
                        WorkerUpdatedId = workerId,
                    };
                    // The new row is only tracked here; it reaches the database together with the
                    // document at SaveChangesAsync.
                    _dbContext.ProductsStopList.Add(productSL);
                    stopListDict[item.ProductId] = productSL;
                }
                else
                {
                    productSL.LastUpdatedAt = DateTime.Now;
                    productSL.WorkerUpdatedId = workerId;
                    // An existing active remainder of 4 and an item of 3 leave it at 7.
                    productSL.Remainder += item.Quantity;
                }
            }
            _dbContext.StopListDocuments.Add(document);
            await _dbContext.SaveChangesAsync();
            await transaction.CommitAsync();
            return Result.Success;
        }

        /// <summary>
        /// A document that is missing or already canceled returns a failure without touching the
        /// stop list, so one document's quantities are never subtracted twice.
        /// </summary>
        public async Task<Result> CancelDocument(int documentId, int workerId)
        {
            var document = await _dbContext.StopListDocuments
                .Include(t => t.StopListDocumentItems)
                .FirstOrDefaultAsync(t => t.Id == documentId);
            if (document == null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }

            if (document.State == ReadyProductDocumentState.Canceled)
            {
                return Result.CreateFail(Constants.EntityCanceled);
            }
            var productsIdList = document.StopListDocumentItems.Select(x => x.ProductId).Distinct().ToList();
            await using var transaction = await _dbContext.Database.BeginTransactionAsync();
            // Locks the same active rows that creation locks, so a cancel and a create for one
            // product run one after the other.
            var stopListDict = await _dbContext.ProductsStopList.FromSqlRaw(@"
            SELECT * FROM ""ProductsStopList""
            WHERE ""ProductId"" = ANY({0}) AND ""IsActive"" = TRUE
            FOR UPDATE", productsIdList.ToArray())
           .ToDictionaryAsync(x => x.ProductId);

            foreach (var item in document.StopListDocumentItems)
            {
                // Products with no active row are skipped, so their quantity is not taken back.
                // With an active remainder of 5, an item of 3 leaves 2.
                if (stopListDict.TryGetValue(item.ProductId, out var productSL))
                {
                    productSL.Remainder -= item.Quantity;
                }
            }

            // The cancel stamp and the new state are saved with the remainder changes in one
            // SaveChangesAsync, inside the same transaction.
            document.CanceledAt = DateTime.Now;
            document.CanceledWorkerId = workerId;
            document.State = ReadyProductDocumentState.Canceled;

            await _dbContext.SaveChangesAsync();
            await transaction.CommitAsync();

            return Result.Success;
        }

        public async Task<Result<StopListDocumentDetailDto>> GetDocument(int id)
        {
            // The projection runs in the database. The document's worker and each item's product
            // are read through their navigation properties without loading whole entities.
            var res = await _dbContext.StopListDocuments.Select(document => new StopListDocumentDetailDto()
            {
                Id = document.Id,
                CreatedAt = document.CreatedAt,
                State = document.State,
                WorkerId = document.WorkerId,
                WorkerName = document.Worker.Name,
                CanceledAt = document.CanceledAt,
                WorkerCanceledName = document.CanceledWorkerId.HasValue ? document.CanceledWorker.Name : "",
                Items = document.StopListDocumentItems.Select(item => new StopListDocumentItemDetailtDto()
                {
                    Id = item.Id,
                    Product = item.Product.Title,
                    ProductId = item.ProductId,
                    Quantity = item.Quantity,
                })
            }).FirstOrDefaultAsync(t => t.Id == id);
            if (res == null)
            {
                return Result<StopListDocumentDetailDto>.CreateFail(Constants.EntityNotFound);
            }
            return Result<StopListDocumentDetailDto>.CreateSuccess(res);
        }
    }
}
