/*
 * Declares a single paged query for food point ingredient or semi-product movements between two
 * dates, wrapped in a CallCenterApiParent envelope.
 */
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface ICallCenterIncomeApiService
    {
        Task<CallCenterApiParent<IEnumerable<IngredientOrSemiProductMovementResponse>>> GetFoodPointMovements(DateTime from, DateTime to, int currentPage, int pageSize);
    }
}
