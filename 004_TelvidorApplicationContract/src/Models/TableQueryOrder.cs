/*
 * Read model of the order on a table, with money totals, waiter data, union data and external
 * order status. Union membership is stored as JSON text in UnionedTablesIdList and parsed on each
 * read of UnionedTablesIdListArray. Default builds a blank order for a given table, and the
 * parameterless constructor leaves everything at type defaults.
 */
using TelviDor.Domain.Enumerations;
using Telvidor.Application.Contract.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Telvidor.Application.Contract.Models
{
    public class TableQueryOrder
    {
        public int Id
        {
            get;
            set;
        }

        public bool ChequePrinted
        {
            get;
            set;
        }

        public DateTime Created
        {
            get;
            set;
        }

        public int TableModelId
        {
            get;
            set;
        }

        /// <summary>
        /// Total and ServiceItemCost are stored separately, and neither is derived from the other
        /// here.
        /// </summary>
        public decimal Total
        {
            get;
            set;
        }

        public decimal ServiceItemCost
        {
            get;
            set;
        }

        public string OrderNumber
        {
            get;
            set;
        }

        public string Comment
        {
            get;
            set;
        }

        public int? WaiterId
        {
            get;
            set;
        }

        public bool HasService
        {
            get;
            set;
        }

        public string WaiterName
        {
            get;
            set;
        }

        public bool IsUnioned
        {
            get;
            set;
        }

        public int? UnionedMainOrderId
        {
            get;
            set;
        }

        /// <summary>
        /// JSON array text such as "[3,5]", read through UnionedTablesIdListArray.
        /// </summary>
        public string UnionedTablesIdList
        {
            get;
            set;
        }

        public ExternalOrderType ExternalOrder
        {
            get; 
            set;
        }

        public ExternalPaymentStatus ExternalPaymentStatus
        {
            get;
            set;
        }

        public string ExternalName
        {
            get;
            set;
        }

        /// <summary>
        /// Parses the JSON on every read, so repeated reads allocate again. For example, "[3,5]"
        /// gives 3 and 5. Null, empty or whitespace text gives an empty sequence, the literal
        /// "null" gives null, and non-array text makes JsonSerializer throw JsonException.
        /// </summary>
        public IEnumerable<int> UnionedTablesIdListArray => !string.IsNullOrWhiteSpace(UnionedTablesIdList)
                ? JsonSerializer.Deserialize<IEnumerable<int>>(UnionedTablesIdList)
                : Enumerable.Empty<int>();

        /// <summary>
        /// Blank order for a table: id 0, empty strings, zero money, a MinValue creation time and
        /// no union, so the array view is empty. waiterId is 0 rather than null, and externalName
        /// is null rather than empty.
        /// </summary>
        public static TableQueryOrder Default(int tableId) =>
            new TableQueryOrder(
                id: 0, 
                chequePrinted: false, 
                createdAt: DateTime.MinValue,
                waiterName: "",
                tableId: tableId,
                total: decimal.Zero,
                serviceCost: decimal.Zero,
                orderNumber: "",
                comment: "",
                waiterId: 0,
                hasService: false,
                isUnioned: false,
                unionedMainOrderId: null,
                unionedTablesIdList: null, 
                externalOrder: default, 
                externalPaymentStatus: default,
                externalName: null);


        /// <summary>
        /// Sets all seventeen properties. Several parameter names differ from their properties:
        /// createdAt becomes Created, tableId becomes TableModelId, and serviceCost becomes
        /// ServiceItemCost. Named arguments, as Default uses, prevent mixing up the many int,
        /// decimal and string parameters.
        /// </summary>
        public TableQueryOrder(
                                int id,
                                bool chequePrinted,
                                DateTime createdAt,
                                string waiterName,
                                int tableId,
                                decimal total,
                                decimal serviceCost,
                                string orderNumber,
                                string comment,
                                int? waiterId,
                                bool hasService,
                                bool isUnioned,
                                int? unionedMainOrderId,
                                string unionedTablesIdList,
                                ExternalOrderType externalOrder,
                                ExternalPaymentStatus externalPaymentStatus,
                                string externalName)
        {
            Id = id;
            ChequePrinted = chequePrinted;
            Created = createdAt;
            TableModelId = tableId;
            Total = total;
            OrderNumber = orderNumber;
            WaiterId = waiterId;
            HasService = hasService;
            ServiceItemCost = serviceCost;
            Comment = comment;
            IsUnioned = isUnioned;
            UnionedMainOrderId = unionedMainOrderId;
            UnionedTablesIdList = unionedTablesIdList;
            WaiterName = waiterName;
            ExternalOrder = externalOrder;
            ExternalName = externalName;
            ExternalPaymentStatus = externalPaymentStatus;
        }

        /// <summary>
        /// Strings and the list text stay null, so UnionedTablesIdListArray is empty until
        /// UnionedTablesIdList is set.
        /// </summary>
        public TableQueryOrder()
        {
            // EMPTY
        }

        
    }
}
