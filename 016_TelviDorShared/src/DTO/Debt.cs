/*
 * Groups the data shapes for customer debts. DebtDetailDto is one debt with its order, customer,
 * worker and payments. CustomerDebtDetailedDto is a customer's history, where each item is a debt
 * or a payment. DebtDto is a per-customer summary that derives the remaining amount, and
 * DebtPaymentDto names the customer, amount and method of a payment.
 */
using System.Collections;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace TelviDor.Shared.DTO
{
    public class DebtDetailDto
    {
        public int DebtId { get; set; }

        public int OrderId { get; set; }

        public decimal DebtAmount { get; set; }

        public string CustomerName { get; set; }

        public string CustomerPhoneNumber { get; set; }

        public string WorkerName { get; set; }

        public DateTime CreatedAt { get; set; }

        public bool FullyPayed { get; set; }

        public string Comment { get; set; }

        public IEnumerable<OrderdDebtPaymentDto> Payments { get; set; }
    }

    public class OrderdDebtPaymentDto
    {
        public string PaymentMethodTitle { get; set; }

        public int PaymentMethodId { get; set; }

        public decimal Amount { get; set; }

        public DateTime CreatedAt { get; set; }

        public int WorkerId { get; set; }

        public string WorkerName { get; set; }
    }

    public class CustomerDebtDetailedDto
    {
        public int CustomerId { get; set; }

        public string Name { get; set; }

        public string PhoneNumber { get; set; }

        public IEnumerable<CustomerDebtDetailedItemDto> Items { get; set; }
    }
    public class CustomerDebtDetailedItemDto
    {
        public int DebtId { get; set; }
        public int PaymentDebtId { get; set; }
        public int OrderId { get; set; }
        public DateTime Date { get; set; }
        public DateTime? DueDate { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// One item type serves both kinds of entry, and the IsDebt and IsPayment flags tell which;
        /// nothing in this class stops both or neither from being set.
        /// </summary>
        public bool IsDebt { get; set; }
        public bool IsPayment { get; set; }
        public int? WorkerShiftId { get; set; }
        public string PaymentMethod { get; set; }
        public string WorkerName { get; set; }
    }

    public class DebtDto
    {
        public int CustomerId { get; set; }

        public string CustomerName { get; set; }

        public string CustomerPhoneNubmer { get; set; }

        public decimal DebtAmount { get; set; }

        public decimal PayedDebtAmount { get; set; }

        public DateTime LastDebtAssignedAt { get; set; }

        public DateTime LastPaymentDate { get; set; }

        public DateTime? DueDate { get; set; }

        /// <summary>
        /// Math.Round on a decimal rounds to a whole number, with midpoints going to the even
        /// neighbour. Example: 100.5 minus 0 gives 100, 101.5 gives 102 and 100.4 gives 100. When
        /// more has been paid than owed, the result is negative: 50 minus 60 gives -10.
        /// </summary>
        public decimal RemainderDebtAmount => Math.Round(DebtAmount - PayedDebtAmount);
    }

    public class DebtPaymentDto
    {
        public int CustomerId { get; set; }

        public decimal Amount { get; set; }

        public int PaymentMethodId { get; set; }
    }
}
