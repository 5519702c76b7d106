/*
 * Builds one page of the masters' salary report for a shift, plus its total count. The public
 * method gets the active shift and picks one of two paths. Both paths load rows through the
 * private helper, which passes the query and flags to the Dapper layer. The caller's query object
 * is changed in place, so the caller sees the new SendPlan value and, on the active-shift path,
 * the reset paging and shift id.
 */
using Evnovik.Integration;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Exceptions;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Model;
using Telvidor.Application.Extensions;
using Telvidor.Application.Mapper;
using Telvidor.Data.Schedule.Repository;
using Telvidor.DataAccess.Dapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Mapster;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    /// <summary> 
    /// Сервис для работы с отчетами
    /// </summary>
    public partial class ReportService : Contract.Services.IReportService
    {
        /// <summary> Загрузка отчета по зп </summary>
        /// <param name="reportPaymentQuery"> Параметры </param>
        /// <param name="requestedWorkerId">Id запрошенного работника</param>
        /// <returns></returns>
        public async Task<OrderPagination> GetSalaryReportOfMastersAsync(ReportOrderQuery reportPaymentQuery, int requestedWorkerId)
        {
            var rez = new OrderPagination();
            reportPaymentQuery.SendPlan = false;//Отчеты по зп не должны показывать отправленные в план заказы.
            var activeShiftResult = await _shiftManager.GetActiveShiftAsync();
            // A failed active-shift lookup becomes a BusinessException carrying the manager's
            // message.
            if (!activeShiftResult.IsSuccess)
                throw new BusinessException(activeShiftResult.Message);
            var activeShift = activeShiftResult.Data;
            // For example, if the active shift has id 7 and the query asks for 7, the
            // current-shift path runs. If the query asks for 5, the other path runs, and its count
            // is the number of distinct orders linked to shift 5.
            if (activeShift.Id == reportPaymentQuery.ShiftId)
            {
                var actoveShiftOrderResultList = await GetSalaryReportOfMastersModelAsync(reportPaymentQuery, true, requestedWorkerId);
                rez.Orders.AddRange(actoveShiftOrderResultList);
                // The rows are already loaded at this point, so overwriting the paging and shift
                // id here affects only the count query below and the caller's copy of the query.
                reportPaymentQuery.Skip = 0;
                reportPaymentQuery.Take = 20;
                reportPaymentQuery.ShiftId = 0;
                // The count is the number of items returned by the count-only call.
                rez.Count = (await GetSalaryReportOfMastersModelAsync(reportPaymentQuery, true, requestedWorkerId, true)).Count;
            }
            else
                rez = new OrderPagination
                {
                    Orders = await GetSalaryReportOfMastersModelAsync(reportPaymentQuery, false, requestedWorkerId),
                    Count = await _shiftRepository.AsQueryable().Where(x => x.Id == reportPaymentQuery.ShiftId).SelectMany(x => x.Orders).Distinct().CountAsync()
                };

            return rez;
        }


        /// <summary> Загрузка отчета по зп на основе запроса и настроке работника </summary>
        /// <param name="reportPaymentQuery"></param>
        /// <returns></returns>
        private async Task<List<ReportOrderV2>> GetSalaryReportOfMastersModelAsync(ReportOrderQuery reportPaymentQuery, bool isCurrentShift, int requestedWorkerId, bool getCountOnly = false)
        {
            // The dictionary is fetched on every call, so the active-shift path fetches it twice.
            var dictionary = await _dapper.GetDictionaryAsync();
            var result = await _dapper.GetReportSalaryOfMasterItemsAsync(dictionary, reportPaymentQuery, requestedWorkerId, isCurrentShift, getCountOnly);
            return result;
        }
    }
}
