/*
 * Declares one async call that fetches a page of ready-product movements between two times,
 * returned wrapped in a CallCenterApiParent.
 */
using TelviDor.Shared.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.Synchronization.Api.Contracts.Interfaces
{
    public interface IRemoteIncomeApiService
    {
        Task<CallCenterApiParent<IEnumerable<IngredientOrSemiProductMovementResponse>>> GetFoodPointReadyProductMovements(DateTime from, DateTime to, int currentPage, int pageSize, string myServerToken);
    }
}
