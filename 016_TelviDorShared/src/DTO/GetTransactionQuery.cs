/*
 * Transaction filter with a date range, category, account, shift and comment criteria, plus
 * paging.
 */
using TelviDor.Shared.Enumerations;
using System;

namespace TelviDor.Shared.DTO;

public class GetTransactionQuery
{
    public DateTime FromDate { get; set; }
    public DateTime ToDate { get; set; }
    public int CategoryId { get; set; }
    public int SubCategoryId { get; set; }
    public int AccountId { get; set; }
    /// <summary>
    /// Nullable, so the shift filter can be left out.
    /// </summary>
    public int? WorkerShiftId { get; set; }
    public HasOrNotFilter HasOrNotFilter { get; set; }
    public TransactionOutcomeIncomeFilter TFilter { get; set; }
    public string Comment { get; set; }
    public int CurrentPage { get; set; }
    public int PageSize { get; set; }
    /// <summary>
    /// Lets a caller ask for all rows, with CurrentPage and PageSize then presumably unused.
    /// </summary>
    public bool IgnorePagination { get; set; }
    public bool IncludeClosingWorkerShiftTransaction { get; set; }
}
