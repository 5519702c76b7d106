/*
 * Declares handling of order outcomes for a given date and a set of ingredient ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services.Price
{
    public interface IOrderOutcomeSelfPriceCalculator
    {
        Task HandleOrderOutcomes(DateTime date, IEnumerable<int> ingredientsIdList);
    }
}
