/*
 * Builds and classifies ledger entries on top of the shared transaction fields. Static factory
 * methods fill in amount, dates, category, worker, account and shift. Every factory starts an
 * entry as Accepted, with CreatedAt taken from local DateTime.Now. Each factory fixes one pairing
 * of PaymentTransactionType and TransactionModelType and points TransactionModelId at the related
 * record. Cancel later switches State to Canceled and records who cancelled and when, leaving the
 * amount untouched. The static type arrays group transaction types into income and outcome sets
 * for general, overall-report and worker-shift totals.
 */
using TelviDor.Domain.Enumerations;
using System;

namespace TelviDor.Domain.Entities
{
    public class AccountTransaction : AccountTransactionBase
    {
        /// <summary>
        /// For transfer purpose only, if this is a TransactionType.Movement transaction, 
        /// To account is required
        /// </summary>
        public int? ToAccountId { get; set; }
        public Account ToAccount { get; set; }

        /// <summary>
        /// Cancellation specific fields
        /// </summary>
        public int? CanceledWorkerId { get; set; }
        public Worker CanceledWorker { get; set; }
        public DateTime? CanceledAt { get; set; }

        /// <summary>
        /// Order payment: type OrderPayment, model Order, with TransactionModelId set to the given
        /// model id. FromWorkerShiftId, ToAccountId, Comment and DataJson keep their null defaults.
        /// </summary>
        public static AccountTransaction CreateOrderTransaction(decimal amount, DateTime transactionDate,
            int cateogoryId, int? workerId, int? accountId, int transactionModelId, int? workerShiftId)
        {
            return new AccountTransaction
            {
                Amount = amount,
                CreatedAt = DateTime.Now,
                TransactionDate = transactionDate,
                PaymentTransactionCategoryItemId = cateogoryId,
                State = TransactionState.Accepted,
                TransactionType = PaymentTransactionType.OrderPayment,
                WorkerId = workerId,
                AccountId = accountId,
                TransactionModelType = TransactionModelType.Order,
                TransactionModelId = transactionModelId,
                WorkerShiftId = workerShiftId
            };
        }

        /// <summary>
        /// Debt payment pairs type DebtPayment with model PayingDebt. Apart from those two values
        /// it fills the same fields as CreateOrderTransaction.
        /// </summary>
        public static AccountTransaction CreateDebtPaymentTransaction(decimal amount,
            DateTime transactionDate, int cateogoryId, int? workerId,
            int? accountId, int transactionModelId, int? workerShiftId)
        {
            return new AccountTransaction
            {
                Amount = amount,
                CreatedAt = DateTime.Now,
                TransactionDate = transactionDate,
                PaymentTransactionCategoryItemId = cateogoryId,
                State = TransactionState.Accepted,
                TransactionType = PaymentTransactionType.DebtPayment,
                WorkerId = workerId,
                AccountId = accountId,
                TransactionModelType = TransactionModelType.PayingDebt,
                TransactionModelId = transactionModelId,
                WorkerShiftId = workerShiftId
            };
        }

        /// <summary>
        /// Preorder prepayment pairs type PrePayment with model PrePayment. That type is counted in
        /// IncomeTransactions but not in the overall-report or worker-shift income sets.
        /// </summary>
        public static AccountTransaction CreatePreorderPrepaymentTransaction(decimal amount, DateTime transactionDate,
            int cateogoryId, int? workerId, int? accountId, int transactionModelId, int? workerShiftId)
        {
            return new AccountTransaction
            {
                Amount = amount,
                CreatedAt = DateTime.Now,
                TransactionDate = transactionDate,
                PaymentTransactionCategoryItemId = cateogoryId,
                State = TransactionState.Accepted,
                TransactionType = PaymentTransactionType.PrePayment,
                WorkerId = workerId,
                AccountId = accountId,
                TransactionModelType = TransactionModelType.PrePayment,
                TransactionModelId = transactionModelId,
                WorkerShiftId = workerShiftId
            };
        }

        /// <summary>
        /// Prepayment refund uses type Refund with model PrePayment and TransactionModelId set to
        /// prePaymentId. It shares its model type with the prepayment entry and differs from it by
        /// TransactionType.
        /// </summary>
        public static AccountTransaction CreatePrePaymentRefundTransaction(decimal amount, DateTime transactionDate,
           int categoryId, int? workerId, int? accountId, int prePaymentId, int? workerShiftId)
        {
            return new AccountTransaction
            {
                Amount = amount,
                CreatedAt = DateTime.Now,
                TransactionDate = transactionDate,
                PaymentTransactionCategoryItemId = categoryId,
                State = TransactionState.Accepted,
                TransactionType = PaymentTransactionType.Refund,
                WorkerId = workerId,
                AccountId = accountId,
                TransactionModelType = TransactionModelType.PrePayment,
                TransactionModelId = prePaymentId,
                WorkerShiftId = workerShiftId
            };
        }

        /// <summary>
        /// Order return also uses type Refund, but with model OrderReturn and returnOrderPaymentId
        /// as the model id. Refund appears only in OutcomeTransactions, not in the report or shift
        /// outcome sets.
        /// </summary>
        public static AccountTransaction CreateOrderReturnTransaction(decimal amount, DateTime transactionDate,
             int categoryId, int? workerId, int? accountId, int returnOrderPaymentId, int? workerShiftId)
        {
            return new AccountTransaction
            {
                Amount = amount,
                CreatedAt = DateTime.Now,
                TransactionDate = transactionDate,
                PaymentTransactionCategoryItemId = categoryId,
                State = TransactionState.Accepted,
                TransactionType = PaymentTransactionType.Refund,
                WorkerId = workerId,
                AccountId = accountId,
                TransactionModelType = TransactionModelType.OrderReturn,
                TransactionModelId = returnOrderPaymentId,
                WorkerShiftId = workerShiftId
            };
        }

        /// <summary>
        /// Order correction keeps model Order with orderId and takes its type from the caller. It
        /// is the only factory that sets FromWorkerShiftId alongside WorkerShiftId.
        /// </summary>
        public static AccountTransaction CreateOrderCorrectionTransaction(decimal amount, DateTime transactionDate,
             int categoryId, int? workerId, int? accountId, int orderId, int? workerShiftId, int fromWorkerShiftId, PaymentTransactionType paymentTransactionType)
        {
            // Only the two correction types pass. Any other value, such as OrderPayment, throws
            // ArgumentOutOfRangeException before an object is built.
            if (paymentTransactionType != PaymentTransactionType.OrderCorrectionOutcome &&
                paymentTransactionType != PaymentTransactionType.OrderCorrectionIncome)
            {
                throw new ArgumentOutOfRangeException("While creating CreateOrderCorrectionTransaction transaction type must be either PaymentTransactionType.OrderCorrectionOutcome or PaymentTransactionType.OrderCorrectionIncome");
            }

            return new AccountTransaction
            {
                Amount = amount,
                CreatedAt = DateTime.Now,
                TransactionDate = transactionDate,
                PaymentTransactionCategoryItemId = categoryId,
                State = TransactionState.Accepted,
                TransactionType = paymentTransactionType,
                WorkerId = workerId,
                AccountId = accountId,
                TransactionModelType = TransactionModelType.Order,
                TransactionModelId = orderId,
                WorkerShiftId = workerShiftId,
                FromWorkerShiftId = fromWorkerShiftId,
            };
        }

        /// <summary>
        /// Cancels in place: State becomes Canceled and the cancelling worker and time are stored.
        /// Amount and every other field stay as they were, so a cancelled entry differs from an
        /// accepted one only by these fields.
        /// </summary>
        public void Cancel(int? canceledWorkerId, DateTime canceledAt)
        {
            State = TransactionState.Canceled;
            CanceledWorkerId = canceledWorkerId;
            CanceledAt = canceledAt;
        }

        /// <summary>
        /// Seven types counted as incoming money. They include order-driven ones such as
        /// OrderPayment, DebtPayment and PrePayment, as well as OrderCorrectionIncome.
        /// </summary>
        public static PaymentTransactionType[] IncomeTransactions = new[]
            {
                PaymentTransactionType.DebtPayment,
                PaymentTransactionType.Income,
                PaymentTransactionType.OrderPayment,
                PaymentTransactionType.ExternalPayment,
                PaymentTransactionType.PrePayment,
                PaymentTransactionType.ShiftOpening,
                PaymentTransactionType.OrderCorrectionIncome
            };

        /// <summary>
        /// Five types counted as outgoing money. Movement, the transfer type that uses ToAccountId,
        /// is among them.
        /// </summary>
        public static PaymentTransactionType[] OutcomeTransactions = new[]
            {
                PaymentTransactionType.Outcome,
                PaymentTransactionType.Refund,
                PaymentTransactionType.Collection,
                PaymentTransactionType.Movement,
                PaymentTransactionType.OrderCorrectionOutcome
            };

        /// <summary>
        /// Overall-report income keeps only Income, ExternalPayment and ShiftOpening. It drops the
        /// four order-related types of IncomeTransactions: DebtPayment, OrderPayment, PrePayment
        /// and OrderCorrectionIncome.
        /// </summary>
        public static PaymentTransactionType[] IncomeTransactionsOverallReport = new[]
            {
                PaymentTransactionType.Income,
                PaymentTransactionType.ExternalPayment,
                PaymentTransactionType.ShiftOpening
            };

        /// <summary>
        /// Overall-report outcome drops Refund and OrderCorrectionOutcome from OutcomeTransactions,
        /// leaving Outcome, Collection and Movement.
        /// </summary>
        public static PaymentTransactionType[] OutcomeTransactionsOverallReport = new[]
            {
                PaymentTransactionType.Outcome,
                PaymentTransactionType.Collection,
                PaymentTransactionType.Movement
            };

        /// <summary>
        /// Worker-shift income is the overall-report set plus OrderCorrectionIncome. Order, debt
        /// and prepayment receipts stay out of it.
        /// </summary>
        public static PaymentTransactionType[] IncomeTransactionsWorkerShift = new[]
            {
                PaymentTransactionType.Income,
                PaymentTransactionType.ExternalPayment,
                PaymentTransactionType.ShiftOpening,
                PaymentTransactionType.OrderCorrectionIncome
            };

        /// <summary>
        /// Worker-shift outcome is the overall-report set plus OrderCorrectionOutcome, and Refund
        /// stays excluded.
        /// </summary>
        public static PaymentTransactionType[] OutcomeTransactionsWorkerShift = new[]
            {
                PaymentTransactionType.Outcome,
                PaymentTransactionType.Collection,
                PaymentTransactionType.Movement,
                PaymentTransactionType.OrderCorrectionOutcome
            };
        /// <summary>
        /// Id of the record named by TransactionModelType, for example an order id when the model
        /// is Order. It is nullable, though every factory passes a value.
        /// </summary>
        public int? TransactionModelId { get; set; }
        public TransactionModelType TransactionModelType { get; set; }

        public int? WorkerShiftId { get; set; }
        public WorkerShift WorkerShift { get; set; }
        /// <summary>
        /// Among the factories, only CreateOrderCorrectionTransaction sets this; otherwise it stays
        /// null.
        /// </summary>
        public int? FromWorkerShiftId { get; set; }
        public WorkerShift FromWorkerShift { get; set; }
        public string DataJson { get; set; }
    }
}
