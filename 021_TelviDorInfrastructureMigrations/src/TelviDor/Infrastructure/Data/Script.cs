/*
 * Raw PostgreSQL queries that find the last order number issued. Each returns at most one row,
 * holding OrderNumber cast to int, RestoredForOrderNumber and Id, taken from the order with the
 * highest Id rather than the highest number.
 */
using System;

namespace TelviDor.Infrastructure.Data
{
    public static class Script
    {
        /// <summary>
        /// Inserts the order type by plain text replacement, not as a bound parameter, so orderType
        /// 5 gives op."OrderType" = 5.
        /// </summary>
        public static string GenerateGetMaxOrderNumber(int orderType)
        {
            return GetMaxOrderNumber.Replace("@order_type", orderType.ToString());
        }

        /// <summary>
        /// Finds the GroupNumber of providers with the given type, then every order type in those
        /// groups, and matches orders against that set, counting types 17 and 20 as 16.
        /// </summary>
        public static string GetMaxOrderNumber = @"SELECT Cast(ord.""OrderNumber"" as Int) , ord.""RestoredForOrderNumber"",ord.""Id""
	                                                FROM public.""Orders"" as ord
                                                    WHERE 
                                                    Case When ""OrderType"" = 17 Or
	                                                ""OrderType"" = 20 Then 16
	                                                Else ""OrderType"" End in (
                                                    Select opOut.""OrderType"" from public.""OrderNumberProviders"" as opOut
                                                    where opOut.""GroupNumber"" in(
                                                    (Select op.""GroupNumber"" from public.""OrderNumberProviders"" as op where op.""OrderType"" = @order_type)))
                                                    group by ord.""RestoredForOrderNumber"", ord.""OrderNumber"", ord.""Id""
                                                    order by ord.""Id"" desc
                                                    Limit 1";

        /// <summary>
        /// Same row shape, limited to order types 9 and 10, with no provider lookup.
        /// </summary>
        public static string GetMaxCallCenterOrderNumber = @"SELECT Cast(ord.""OrderNumber"" as Int) , ord.""RestoredForOrderNumber"",ord.""Id""
	                                                        FROM public.""Orders"" as ord
                                                            WHERE ord.""OrderType"" = 9 or ord.""OrderType"" = 10
	                                                        group by ord.""RestoredForOrderNumber"", ord.""OrderNumber"", ord.""Id""
                                                            order by ord.""Id"" desc
                                                            Limit 1";
    }
}
