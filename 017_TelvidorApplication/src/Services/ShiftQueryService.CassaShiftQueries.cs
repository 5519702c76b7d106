/*
 * Reads worker shifts from the database context and shapes them into DTOs for listing, paging and
 * per-shift detail. Several queries find the Cassa a user belongs to by walking the ParentEntity
 * chain upward from the user, then filter shifts by an entity id. Paged lists for date ranges go
 * through one private helper. That helper counts the filtered rows, orders them newest first,
 * projects them with Mapster and sums payment amounts into a money total. Category breakdowns are
 * built either in memory by GetProductCategoriesAsync from the products already on each DTO, or
 * per shift by database queries in GetOwnerShiftsAsync. Where skip is computed in this code, pages
 * are 1-based: page n skips (n - 1) * size rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Evnovik.Integration.BlockChain;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using Telvidor.Application.Contract.Services;
using TelviDor.Foundation.Misc;
using TelviDor.Infrastructure.Entity;
using TelviDor.Infrastructure.Exception;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using Mapster;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public partial class ShiftQueryService : IShiftQueryService
    {
        /// <summary>
        /// Keeps shifts that lie fully inside the range, starting at or after fromDate and ending
        /// at or before toDate. It pages them through the shared predicate helper and maps the
        /// paged result with _mapper into the same wrapper type.
        /// </summary>
        public async Task<PaginationWorkerShiftObject<GetWorkerShiftDto>>
            GetWorkerShiftAsync(int currentPage, int pageSize, DateTime fromDate, DateTime toDate) =>
            _mapper.Map<PaginationWorkerShiftObject<GetWorkerShiftDto>>(
                await GetWorkerShiftsAsync(x => x.StartTime >= fromDate && x.EndTime <= toDate, currentPage, pageSize));

        /// <summary>
        /// Uses the same range filter as above, narrowed to shifts whose WorkerId equals userId, so
        /// it lists one worker's shifts.
        /// </summary>
        public async Task<PaginationWorkerShiftObject<GetWorkerShiftDto>>
            GetWorkerShiftHistoryAsync(int userId, DateTime fromDate, DateTime toDate, int currentPage, int pageSize) =>
            _mapper.Map<PaginationWorkerShiftObject<GetWorkerShiftDto>>(
                await GetWorkerShiftsAsync(
                    x => x.StartTime >= fromDate && x.EndTime <= toDate && x.WorkerId == userId, currentPage, pageSize));

        /// <summary>
        /// Open-ended variant: only the start time is bounded, so shifts ending after any given
        /// date are still included.
        /// </summary>
        public async Task<PaginationWorkerShiftObject<GetWorkerShiftDto>> GetWorkerShiftAsync(int currentPage,
            int pageSize,
            DateTime fromDate) =>
            _mapper.Map<PaginationWorkerShiftObject<GetWorkerShiftDto>>(
                await GetWorkerShiftsAsync(x => x.StartTime >= fromDate, currentPage, pageSize));


        /// <summary>
        /// Builds a detail view for one shift by combining branch and cassa titles with a mapped
        /// CassaInfoDto.
        /// </summary>
        public async Task<GetShiftDetailsDto> GetShiftInfoAsync(int id)
        {
            // The Include chains load the cassa, its parent, and the fabric with its parent in the
            // same query, so the property reads below find them already populated.
            var shift = await _db.WorkerShifts
                .Where(x => x.Id == id)
                .Include(x => x.CassaShift)
                .ThenInclude(c => c.Cassa)
                .ThenInclude(c => c.ParentEntity)
                .Include(x => x.Fabric).ThenInclude(x => x.ParentEntity)
                .FirstOrDefaultAsync();

            // A missing id is reported as a UniversalException rather than as a null result.
            if (shift is null) throw new UniversalException("shift not found");
        
            // BranchName stays empty unless the fabric's parent is a BranchPos, and CassaName
            // stays empty when the CassaShift has no Cassa. The whole shift entity is handed to
            // _mapper to produce CassaInfo.
            var res = new GetShiftDetailsDto()
            {
                BranchName = shift.Fabric.ParentEntity is BranchPos branchPos ? branchPos.Title : "",
                CassaName = shift.CassaShift.Cassa?.Title ?? "",
                CassaInfo = _mapper.Map<CassaInfoDto>(shift),
            };
            
            return res;
        }

        /// <summary>
        /// Returns one cassa's shifts within the range, newest first, paged from 1: currentPage 2
        /// with pageSize 10 skips 10 rows and takes rows 11 to 20. Mapster projects inside the
        /// query, and the list is copied into a new List.
        /// </summary>
        public async Task<List<GetWorkerShiftDto>> GetCassaShiftsAsync(int currentPage, int pageSize, DateTime fromDate, DateTime toDate,
            int cassaId) => new(await _db.WorkerShifts.Where(x =>
                    x.StartTime >= fromDate && x.EndTime <= toDate && x.CassaShift.CassaId == cassaId)
                .OrderByDescending(x => x.StartTime).Skip((currentPage - 1) * pageSize).Take(pageSize)
                .ProjectToType<GetWorkerShiftDto>().ToListAsync());
        
        /// <summary>
        /// Works like the ranged overload but puts no upper bound on EndTime.
        /// </summary>
        public async Task<List<GetWorkerShiftDto>> GetCassaShiftsAsync(int currentPage, int pageSize, DateTime fromDate,
            int cassaId) => new(await _db.WorkerShifts.Where(x =>
                    x.StartTime >= fromDate && x.CassaShift.CassaId == cassaId)
                .OrderByDescending(x => x.StartTime).Skip((currentPage - 1) * pageSize).Take(pageSize)
                .ProjectToType<GetWorkerShiftDto>().ToListAsync());


        /// <summary>
        /// Fills each DTO's Categories from the Products already on it, grouping in memory. The
        /// list passed in is changed in place and is also returned.
        /// </summary>
        private async Task<List<GetWorkerShiftDto>> GetProductCategoriesAsync(List<GetWorkerShiftDto> res)
        {
            // All categories are loaded once and reused for every shift in the loop.
            var categories = await _db.ProductCategories.ToListAsync();

            foreach (var x in res)
            {
                // The inner join on CategoryId leaves out products whose category id matches no
                // loaded category. Groups are keyed by the category entity and ordered by its Sort
                // value.
                var g = from f in x.Products
                    join cat in categories
                        on f.CategoryId equals cat.Id
                    group new
                    {
                        Count = f.Count,
                        Price = f.Price,
                        Title = f.Title,
                        ProductCategoryId = f.CategoryId,
                        ProductId = f.Id
                    } by cat
                    into p
                    orderby p.Key.Sort
                    select new CategoryMin()
                    {
                        // Total sums Count * Price over the group's lines. Lines are then
                        // regrouped by product id: two lines of one product with counts 2 and 1 at
                        // price 10 give Count 3 and Total 30, with Price and Title taken from the
                        // first line.
                        Id = p.Key.Id,
                        Icon = p.Key.Icon,
                        Title = p.Key.Title,
                        Total = p.Sum(f => f.Count * f.Price),
                        Products = p.GroupBy(f => f.ProductId)
                            .Select(p => new ProductMin()
                            {
                                Count = p.Sum(f => f.Count),
                                Price = p.First().Price,
                                Title = p.First().Title,
                                Total = p.Sum(f => f.Count * f.Price)
                            }).ToList()
                    };

                // The grouped query is materialised here, once per shift.
                x.Categories = g.ToList();
            }
            return res;
        }

        /// <summary>
        /// Loads shifts by id, newest first. Ids with no row yield nothing, and Categories are not
        /// filled.
        /// </summary>
        public async Task<List<GetWorkerShiftDto>> GetWorkerShiftsAsync(List<int> shiftIds)
        {
            return await _db.WorkerShifts.Where(x => shiftIds.Contains(x.Id)).Include(x => x.CassaShift)
                .ProjectToType<GetWorkerShiftDto>().OrderByDescending(x => x.StartTime).ToListAsync();
        }

        /// <summary>
        /// Maps shift ids to a "start - end" label for shifts booked against a Cassa above the
        /// user, filtered by the isDeleted flag.
        /// </summary>
        public async Task<Dictionary<decimal, string>> GetShiftIdsAsync(decimal userId, bool isDeleted)
        {
            var result = new Dictionary<decimal, string>();

            // Only the direct parent is included here; the walk below continues further up through
            // ParentEntity.
            var user = await _db.Users.Include(x => x.ParentEntity).FirstOrDefaultAsync(x => x.Id == userId);
            var parent = user.ParentEntity;
            while (parent is not null)
            {
                // Each Cassa found on the way up replaces result, so when more than one ancestor
                // is a Cassa the highest one decides the content.
                if (parent is Cassa)
                {
                    // A shift whose start is after its end gets an empty label. Otherwise the
                    // label joins both DateTime values in their default string form.
                    result = await _db.WorkerShifts.Where(
                        x => x.FabricId == parent.Id && x.IsDeleted == isDeleted).ToDictionaryAsync(k => k.Id,
                        v => v.StartTime > v.EndTime ? "" : $"{v.StartTime} - {v.EndTime}");
                }

                parent = parent.ParentEntity;
            }

            return result;
        }

        /// <summary>
        /// Returns shifts in the range whose fabric's grandparent is the same entity as the given
        /// entity's parent, newest first, with categories filled.
        /// </summary>
        public async Task<List<GetWorkerShiftDto>> GetWorkerShiftsAsync(int userId, DateTime fromDate, DateTime toDate)
        {
            var user = await _db.Entities
                .Where(x => x.Id == userId)
                .Include(c => c.ParentEntity)
                .FirstOrDefaultAsync();

            // The user is read first because its ParentEntity becomes part of the shift filter.
            var shifts = await _db.WorkerShifts.Include(x => x.Fabric).ThenInclude(x => x.ParentEntity)
                .Where(x => x.StartTime >= fromDate && x.EndTime <= toDate
                                                    && x.Fabric.ParentEntity.ParentEntity == user.ParentEntity)
                .ProjectToType<GetWorkerShiftDto>().OrderByDescending(x => x.StartTime).ToListAsync();

            // Categories are built in memory from each DTO's Products before returning.
            return await GetProductCategoriesAsync(shifts);
        }

        /// <summary>
        /// Returns a shift id to "start-end" text map for shifts in the range whose FabricId equals
        /// userId. The page size is OrderListPageSize from configuration, and pages start at 1.
        /// </summary>
        public async Task<Dictionary<int, string>> GetWorkerShiftsAsync(int userId, DateTime fromDate, DateTime toDate,
            int page)
        {
            // Example: with OrderListPageSize 20, page 3 skips 40 rows and takes 20.
            var shifts = await _db.WorkerShifts.Where(x =>
                    x.StartTime >= fromDate && x.EndTime <= toDate && (int?) x.FabricId == userId)
                .Skip((page - 1) * _backendConfiguration.Value.OrderListPageSize)
                .Take(_backendConfiguration.Value.OrderListPageSize).ProjectToType<GetWorkerShiftDto>().ToListAsync();

            // Categories are set on the DTOs, but only Id, StartTime and EndTime reach the
            // returned dictionary.
            await GetProductCategoriesAsync(shifts);

            // The label joins start and end with a single hyphen and no spaces, unlike the " - "
            // form in GetShiftIdsAsync.
            return shifts.ToDictionary(x => x.Id, y => y.StartTime + "-" + y.EndTime);
        }

        /// <summary>
        /// Returns ids of shifts whose fabric sits under the same grandparent as the user. Shifts
        /// are left out when that branch has an entity of type Analyst as a child.
        /// </summary>
        public async Task<List<int>> GetCheckedShiftsAsync(int userId)
        {
            // Four levels of parents are included; the query below reads two of them, through
            // user.ParentEntity.ParentEntity.
            var user = await _db.Entities
                .Where(x => x.Id == userId)
                .Include(c => c.ParentEntity)
                .ThenInclude(c => c.ParentEntity)
                .ThenInclude(c => c.ParentEntity)
                .ThenInclude(c => c.ParentEntity)
                .FirstOrDefaultAsync();

            // This query runs synchronously through ToList. shiftBranch is the fabric entity's
            // grandparent, found by a subquery per shift. A shift is kept only when that branch
            // matches the user's grandparent and no Discriminator.Analyst entity has the branch as
            // its parent.
            return (from shift in _db.WorkerShifts
                    let shiftUser = shift.WorkerId
                    let shiftBranch =
                        _db.Entities.Where(e => e.Id == shift.FabricId).Select(c => c.ParentEntity.ParentEntity)
                            .FirstOrDefault()
                    where shiftBranch.Id == user.ParentEntity.ParentEntity.Id &&
                          !_db.Entities.Any(e =>
                              e.ParentEntity == shiftBranch && e.Discriminator == Discriminator.Analyst)
                    select shift.Id)
                .ToList();
        }

        /// <summary>
        /// Returns the listed shifts only when some ancestor of the user is a Cassa; otherwise it
        /// returns an empty list.
        /// </summary>
        public async Task<List<GetWorkerShiftDto>> GetWorkerShiftsAsync(int userId, List<int> shiftIds)
        {
            var user = await _db.Entities.Include(x => x.ParentEntity).FirstOrDefaultAsync(x => x.Id == userId);

            var parent = user.ParentEntity;
            // ready records whether the walk met a Cassa, and the loop stops at the first one.
            var ready = false;
            while (parent is not null)
            {
                if (parent is Cassa)
                {
                    ready = true;
                    break;
                }

                parent = parent.ParentEntity;
            }

            if (ready)
            {
                // The filter uses the id of the user's direct parent, not the id of the Cassa met
                // during the walk. Requested ids that belong to another fabric are dropped.
                var res = await _db.WorkerShifts.Where(x => shiftIds.Contains(x.Id) &&
                                                            x.FabricId == (int) user.ParentEntity.Id)
                    .ProjectToType<GetWorkerShiftDto>().ToListAsync();
                // Categories are built in memory before the list is returned.
                return await GetProductCategoriesAsync(res);
            }

            return new List<GetWorkerShiftDto>();
        }

        /// <summary>
        /// Shared pager for the public GetWorkerShiftAsync overloads, running one count query and
        /// one page query over the same predicate.
        /// </summary>
        private async Task<PaginationWorkerShiftObject<GetWorkerShiftDto>> GetWorkerShiftsAsync(
            Expression<Func<WorkerShift, bool>> predicate, int currentPage,
            int pageSize)
        {
            var query = _db.WorkerShifts.Where(predicate);

            // The count runs on the unpaged predicate, so TotalItemCount covers all matching
            // shifts. PageInfo combines it with pageSize and currentPage to give StartRow and the
            // page totals.
            var pageInfo = new PageInfo(await query.CountAsync(), pageSize, currentPage);

            var res = await query
                .OrderByDescending(x => x.StartTime)
                .Skip(pageInfo.StartRow)
                .Take(pageSize)
                .ProjectToType<GetWorkerShiftDto>()
                .ToListAsync();

            // Labels in "start-end" form are built only for the shifts on this page.
            var shiftInfos = res.ToDictionary(x => x.Id, y => y.StartTime + "-" + y.EndTime);
            // TotalCount in the result holds this money sum over the page's shifts, not a row
            // count.
            var total = res.Select(GetTotalPrice).Sum();

            var finalRes = new PaginationWorkerShiftObject<GetWorkerShiftDto>
            {
                Items = res,
                ShiftInfos = shiftInfos,
                TotalCount = total,
                PageInfo = new()
                {
                    PageNumber = pageInfo.Page,
                    TotalItemCount = pageInfo.ItemCount,
                    TotalPageCount = pageInfo.PageCount,
                    PageSize = pageSize
                }
            };
            return finalRes;
        }

        /// <summary>
        /// A shift's total is the sum of all its payment amounts minus the sum of its Discount
        /// amounts. For example, payments of 100 Cash, 50 Click and 20 Discount give 170 - 20 =
        /// 150.
        /// </summary>
        private decimal
            GetTotalPrice(GetWorkerShiftDto orderDto) => GetProductsPrice(orderDto) - GetDiscountPrice(orderDto);

        private decimal GetDiscountPrice(GetWorkerShiftDto orderDto) =>
            orderDto.PaymentAmountAndTypes.Where(x => x.PaymentType == PaymentType.Discount).Select(y => y.Amount).Sum();

        private decimal
            GetProductsPrice(GetWorkerShiftDto orderDto) => orderDto.PaymentAmountAndTypes.Select(x => x.Amount).Sum();

        /// <summary>
        /// Builds a paged owner view of the shifts for the Cassa found above the user.
        /// Per-payment-type sums, order counts and category breakdowns are all computed in the
        /// database.
        /// </summary>
        public async Task<PaginationWorkerShiftObject<GetWorkerShiftDto>> GetOwnerShiftsAsync(int userId, int currentPage,
            int pageSize, DateTime fromDate, DateTime toDate)
        {
            // Page numbers below 1 are clamped to 1 so that skip never goes negative.
            if (currentPage < 1)
                currentPage = 1;

            var user = await _db.Entities.Include(x => x.ParentEntity).FirstOrDefaultAsync(x => x.Id == userId);
            var parent = user.ParentEntity;
            // Skip and take default to OrderListPageSize, and a non-zero pageSize overrides them.
            // For example, currentPage 3 with pageSize 20 gives skip 40 and take 20.
            int skip = ((currentPage - 1) * _backendConfiguration.Value.OrderListPageSize);
            int take = _backendConfiguration.Value.OrderListPageSize;

            if (pageSize != 0)
            {
                skip = (currentPage - 1) * pageSize;
                take = pageSize;
            }

            // res collects the paging numbers. result is returned unchanged when no ancestor is a
            // Cassa.
            var res = new PageInfo(0);
            var result = new PaginationWorkerShiftObject<GetWorkerShiftDto>();

            while (parent is not null)
            {
                // Non-Cassa ancestors are passed over. Each Cassa ancestor rebuilds result, so the
                // highest one decides what is returned.
                if (!(parent is Cassa))
                {
                    parent = parent.ParentEntity;
                    continue;
                }

                // The date bounds use only the Date part, so toDate's time of day is dropped. A
                // shift ending at 15:00 on toDate's day does not match, because it ends after that
                // day's midnight.
                var filteredShifts = _db.WorkerShifts
                    .Where(x => x.StartTime >= fromDate.Date && x.EndTime <= toDate.Date)
                    .Where(x => x.CassaShift.CassaId == parent.Id);

                // Each let becomes a correlated subquery per shift. These compute sums of
                // WorkerShiftPayments amounts by payment type and counts of payments. They also
                // count OrderPayments tied to the shift's orders that are canceled, no-show or
                // closed, or that are deliveries. This page is ordered oldest first, unlike the
                // other lists.
                var workerPage = from cusShifts in _db.WorkerShifts
                        .Include(c => c.CassaShift)
                        .Where(x => x.StartTime >= fromDate.Date && x.EndTime <= toDate.Date)
                        .Where(x => x.CassaShift.CassaId == parent.Id)
                        .OrderBy(x => x.StartTime)
                        .Skip(skip)
                        .Take(take)
                    let workerTotalAmount = _db.WorkerShiftPayments
                        .Where(x => x.WorkerShiftId == cusShifts.Id).Select(x => x.Amount).Sum()
                    let workerCash = _db.WorkerShiftPayments.Where(x => x.WorkerShiftId == cusShifts.Id &&
                        x.PaymentType == PaymentType.Cash).Select(x => x.Amount).Sum()
                    let workerEtc = _db.WorkerShiftPayments.Where(x => x.WorkerShiftId == cusShifts.Id &&
                        x.PaymentType == PaymentType.PayMe).Select(x => x.Amount).Sum()
                    let workerCard = _db.WorkerShiftPayments.Where(x => x.WorkerShiftId == cusShifts.Id &&
                        x.PaymentType == PaymentType.UzCard).Select(x => x.Amount).Sum()
                    let workerBank = _db.WorkerShiftPayments.Where(x => x.WorkerShiftId == cusShifts.Id &&
                        x.PaymentType == PaymentType.Humo).Select(x => x.Amount).Sum()
                    let workerClick = _db.WorkerShiftPayments.Where(x => x.WorkerShiftId == cusShifts.Id &&
                        x.PaymentType == PaymentType.Click).Select(x => x.Amount).Sum()
                    let workerPaynet = _db.WorkerShiftPayments.Where(x => x.WorkerShiftId == cusShifts.Id &&
                        x.PaymentType == PaymentType.Payneteasy).Select(x => x.Amount).Sum()
                    let workerDiscount = _db.WorkerShiftPayments.Where(x => x.WorkerShiftId == cusShifts.Id &&
                        x.PaymentType == PaymentType.Discount).Select(x => x.Amount).Sum()
                    let workerOnlyProductPrice = _db.WorkerShiftPayments.Where(x => x.WorkerShiftId == cusShifts.Id &&
                        x.PaymentType == PaymentType.Product).Select(x => x.Amount).Sum()
                    let workerOnlyDeliveryPrice = _db.WorkerShiftPayments.Where(x => x.WorkerShiftId == cusShifts.Id &&
                        x.PaymentType == PaymentType.DeliveryTotal).Select(x => x.Amount).Sum()
                    let workerProductDiscount = _db.WorkerShiftPayments.Where(x => x.WorkerShiftId == cusShifts.Id &&
                        x.PaymentType == PaymentType.Discount).Select(x => x.Amount).Sum()
                    let workerDeliveryDiscount = _db.WorkerShiftPayments.Where(x => x.WorkerShiftId == cusShifts.Id &&
                        x.PaymentType == PaymentType.DeliveryDiscount).Select(x => x.Amount).Sum()
                    let workerShiftPayments = _db.WorkerShiftPayments.Count(
                        x => x.WorkerShiftId == cusShifts.Id && x.PaymentType != PaymentType.Discount)
                    let workerShiftDiscountPayments =
                        _db.WorkerShiftPayments.Count(x =>
                            x.WorkerShiftId == cusShifts.Id && x.PaymentType == PaymentType.Discount)
                    let workerShiftCanceledOrders = _db.OrderPayments.Count(x =>
                        _db.Orders.Where(x => x.WorkerShiftId == cusShifts.Id &&
                                              (x.OrderStatusType == OrderStatusType.Canceled ||
                                               x.OrderStatusType == OrderStatusType.DoNotCome ||
                                               x.OrderStatusType == OrderStatusType.Closed))
                            .Select(o => o.Id).Contains((int)x.OrderId))
                    let workerShiftDeliveryOrders = _db.OrderPayments.Count(x =>
                        _db.Orders.Where(x => x.WorkerShiftId == cusShifts.Id &&
                                              x.TransactionType == TransactionType.Delivery)
                            .Select(o => o.Id).Contains((int) x.OrderId)
                    )
                    let worker = _db.Entities.Where(w => w.Id == cusShifts.WorkerId).FirstOrDefault()
                    let workerName = worker.Name
                    let workerSurname = worker.Surname
                    orderby cusShifts.StartTime
                    select new GetWorkerShiftDto()
                    {
                        // Start and end times become strings inside the projection. The last
                        // payment entry is tagged Product and adds the PayMe, Click and Payneteasy
                        // sums together.
                        Id = cusShifts.Id,
                        ABCCount = cusShifts.ABCCount,
                        XYZCount = cusShifts.XYZCount,
                        CassaId = cusShifts.CassaShift.CassaId,
                        Comment = cusShifts.Comment,
                        EndTime = cusShifts.EndTime.ToString(),
                        StartTime = cusShifts.StartTime.ToString(),
                        InCash = cusShifts.InCash,
                        OutCash = cusShifts.OutCash,
                        Progress = cusShifts.Progress,
                        WorkerName = workerName + " " + workerSurname,
                        PaymentAmountAndTypes = new()
                        {
                            new() { Title = "Уз Карта", Amount = workerCard, PaymentType = PaymentType.UzCard },
                            new() { Title = "Наличные", Amount = workerCash, PaymentType = PaymentType.Cash },
                            new() { Title = "Перечисления", Amount = workerBank, PaymentType = PaymentType.Humo },
                            new() { Title = "Click", Amount = workerClick, PaymentType = PaymentType.Click },
                            new() { Title = "PayMe", Amount = workerEtc, PaymentType = PaymentType.PayMe },
                            new()
                            {
                                Title = "Payneteasy",
                                Amount = workerPaynet,
                                PaymentType = PaymentType.Payneteasy
                            },
                            new() { Title = "Левой суммы", Amount = workerDiscount, PaymentType = PaymentType.Discount },
                            new()
                            {
                                Title = "PayMe/Click",
                                Amount = workerEtc + workerClick + workerPaynet,
                                PaymentType = PaymentType.Product
                            }
                        },
                        TotalAmount = workerTotalAmount,
                        WorkerShiftPaymentsCount = workerShiftPayments,
                        WorkerShiftDiscountPaymentsCount = workerShiftDiscountPayments,
                        WorkerShiftDeliveryDiscountAmount = workerDeliveryDiscount,
                        WorkerShiftProductDiscountAmount = workerProductDiscount,
                        WorkerShiftDeliveryPurchasedAmount = workerOnlyDeliveryPrice,
                        WorkerShiftProductPurchasedAmount = workerOnlyProductPrice,
                        WorkerShiftDeliveryOrdersCount = workerShiftDeliveryOrders,
                        WorkerShiftCanceledOrdersCount = workerShiftCanceledOrders
                    };

                // The query runs here. The following CountAsync call counts the unpaged shifts.
                result.Items = await workerPage.ToListAsync();

                // One category query runs per shift on the page, so a page of 20 shifts issues 20
                // extra queries.
                foreach (var item in result.Items)
                {
                    // Joins order lines through their orders to this shift, then to categories and
                    // products, and groups the category rows by title. Products lists the products
                    // of this shift's orders whose category id is in the group.
                    var cats = (from product in _db.OrderProducts
                                join orders in _db.Orders on product.OrderId equals orders.Id
                                join shifts in _db.WorkerShifts on orders.WorkerShiftId equals shifts.Id
                                where shifts.Id == item.Id
                                join cat in _db.ProductCategories on product.Product.CategoryId equals cat.Id
                                join p in _db.Products on product.ProductId equals p.Id
                                group cat by cat.Title
                        into p
                                select new CategoryMin
                                {
                                    Title = p.Key,
                                    Total = p.Sum(f => f.Price * f.Count),
                                    TotalCount = p.Sum(f => f.Count),
                                    Products = _db.OrderProducts.Where(f => _db.Orders.Any(o => o.Id == f.OrderId && o.WorkerShiftId == item.Id) &&
                                                                            p.Select(t => t.Id).Contains(f.Product.CategoryId))
                                            .Select(t => t.Product)
                                            .Select(p1 => new ProductMin()
                                            {
                                                Count = p1.Price,
                                                Price = p1.Price,
                                                Title = p1.Title,
                                                Total = p1.Price,
                                                Id = p1.Id,
                                            }).ToList()
                                }).ToList();
                    // This overwrites whatever Categories the projection left on the item.
                    item.Categories = cats;
                }

                // The count is taken from the filtered shifts before Skip/Take.
                res.ItemCount = await filteredShifts.CountAsync();
                // TotalCount here is a row count, unlike in the shared pager, where it holds a
                // money sum.
                result.TotalCount = res.ItemCount;
                // PageNumber is reported as currentPage - 1, so a request for page 1 comes back as
                // 0.
                res.Page = currentPage - 1;
                // res.PageSize takes the pageSize argument as passed, including 0 when the
                // configured size was used for take.
                res.PageSize = pageSize;

                result.PageInfo.PageSize = res.PageSize;
                result.PageInfo.TotalItemCount = res.ItemCount;
                // PageInfo derives PageCount from ItemCount and PageSize.
                result.PageInfo.TotalPageCount = res.PageCount;
                result.PageInfo.PageNumber = res.Page;

                parent = parent.ParentEntity;
            }

            return result;
        }

        /// <summary>
        /// Returns shifts in the range booked against a Cassa above the user, newest first and
        /// paged from 1. The list is empty when no ancestor is a Cassa.
        /// </summary>
        public async Task<List<GetWorkerShiftDto>> GetShiftsAsync(int? userid, DateTime dateFrom, DateTime dateTo, int currentPage, int pageSize)
        {
            var user = await _db.Users.Include(x => x.ParentEntity).FirstOrDefaultAsync(x => x.Id == userid);

            var parent = user.ParentEntity;

            var result = new List<GetWorkerShiftDto>();


            while (parent is not null)
            {
                if (parent is Cassa)
                {
                    // Each Cassa ancestor replaces result, so the highest one in the chain wins.
                    // Categories are not filled on these DTOs.
                    result = await _db.WorkerShifts.Where(x => x.StartTime >= dateFrom && x.EndTime <= dateTo && x.FabricId == (int)parent.Id)
                        .OrderByDescending(x => x.StartTime).Skip((currentPage - 1) * pageSize).Take(pageSize)
                        .ProjectToType<GetWorkerShiftDto>().ToListAsync();
                }
                parent = parent.ParentEntity;
            }


            return result;
        }
    }
}
