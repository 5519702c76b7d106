/*
 * Settable income document with id, creation time, worker, title and warehouse. It carries an
 * optional provider as both ProviderId and a nested ProviderRequest, plus its IncomeItemRequest
 * lines.
 */
using TelviDor.Domain.Entities.Common;
using Telvidor.Application.Contract.Models.Common;
using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    public class SynchronizationIncome
    {
        public int Id
        {
            get;
            set;
        }

        public DateTime CreatedAt
        {
            get;
            set;
        }

        public int WorkerId
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// ProviderId and Provider are separate members, and nothing here keeps them consistent.
        /// </summary>
        public int? ProviderId
        {
            get;
            set;
        }

        public ProviderRequest Provider
        {
            get;
            set;
        }
        public int WarehouseId
        {
            get;
            set;
        }

        public IEnumerable<IncomeItemRequest> IncomeItems
        {
            get;
            set;
        }
    }
}
