using System;
using System.Linq;

namespace Telvidor.Application.SQLQueries
{
    /// <summary>
    /// Daily report texts. The interval argument is pasted into the SQL unescaped, so it must be a
    /// valid PostgreSQL interval expression from code, not from user input.
    /// </summary>
    public static class ReportPerDayQuery
    {


        /// <summary>
        /// Daily cash (type 0), card (1) and cashless (2) totals. Each timestamp is shifted by the
        /// interval, truncated to the day and shifted back, so days begin at the offset boundary.
        /// For example, with an interval of 5 hours, a payment at 03:00 falls into the previous
        /// day's bucket that starts at 05:00. Returned prepayments, order returns and order change
        /// are subtracted. Change always counts as cash. Change is grouped and filtered by order
        /// Closed, so it lands on the same day as the order's payments.
        /// </summary>
        public static string GetPaymentsGrouped(string interval)
        {
            return $@"

SELECT ReportDay,
       SUM(CASE WHEN type = 0 THEN amount ELSE 0 END) AS Cash,
       SUM(CASE WHEN type = 1 THEN amount ELSE 0 END) AS Card,
       SUM(CASE WHEN type = 2 THEN amount ELSE 0 END) AS Cashless
FROM (
    -- OrderPayments
    SELECT DATE_TRUNC('day', o.""Closed"" - {interval}) + {interval} AS ReportDay,
           op.""PaymentAmount"" AS amount,
           pm.""Type"" AS type
    FROM ""OrderPayments"" op
    JOIN ""PaymentMethods"" pm ON pm.""Id"" = op.""PaymentMethodId""
    JOIN ""Orders"" o on o.""Id"" = op.""OrderId""
    WHERE o.""Closed"" BETWEEN @from AND @to AND o.""IsCanceled"" = false
    AND (""ExternalPaymentStatus"" = 0 or ""ExternalPaymentStatus"" = 2)

    UNION ALL

    -- PrePayments
    SELECT DATE_TRUNC('day', pp.""CreatedAt"" - {interval}) + {interval},
           pp.""PaymentAmount"",
           pm.""Type""
    FROM ""PrePayments"" pp
    JOIN ""PaymentMethods"" pm ON pm.""Id"" = pp.""PaymentMethodId""
    WHERE pp.""CreatedAt"" BETWEEN @from AND @to

    UNION ALL

    -- PayedOrderDebts
    SELECT DATE_TRUNC('day', pd.""Created"" - {interval}) + {interval},
           pd.""Amount"",
           pm.""Type""
    FROM ""PayedOrderDebts"" pd
    JOIN ""PaymentMethods"" pm ON pm.""Id"" = pd.""PaymentMethodId""
    WHERE pd.""Created"" BETWEEN @from AND @to

    UNION ALL

    -- Returned PrePayments (negative)
    SELECT DATE_TRUNC('day', pp.""CanceledAt"" - {interval}) + {interval},
           -pp.""PaymentAmount"",
           pm.""Type""
    FROM ""PrePayments"" pp
    JOIN ""PaymentMethods"" pm ON pm.""Id"" = pp.""PaymentMethodId""
    WHERE pp.""State"" = 2 AND pp.""CanceledAt"" BETWEEN @from AND @to

    UNION ALL

    -- Returned Order (negative)
    SELECT DATE_TRUNC('day', po.""ReturnDate"" - {interval}) + {interval},
           -orp.""Amount"",
           pm.""Type""
    FROM ""OrderReturns"" po
    JOIN ""OrderReturnPayments"" orp ON po.""Id"" = orp.""OrderReturnId""
    JOIN ""PaymentMethods"" pm ON pm.""Id"" = orp.""PaymentMethodId""
    JOIN ""Orders"" o ON o.""Id"" = po.""OrderId""
    WHERE po.""Status"" != 2 AND po.""ReturnDate"" BETWEEN @from AND @to and o.""IsCanceled"" = false


    UNION ALL

    -- Change (negative for cash)
    SELECT DATE_TRUNC('day', o.""Closed"" - {interval}) + {interval},
           -o.""Change"",
           0
    FROM ""Orders"" o
    WHERE o.""Closed"" BETWEEN @from AND @to
    AND o.""IsCanceled"" = false
    AND (""ExternalPaymentStatus"" = 0 or ""ExternalPaymentStatus"" = 2)
) t
GROUP BY ReportDay
ORDER BY ReportDay DESC;
";

        }

        /// <summary>
        /// Daily debts created and debts paid, shifted by the same interval rule. A day with only
        /// one kind shows 0 for the other.
        /// </summary>
        public static string GetDebtsGrouped(string interval)
        {
            return $@"
SELECT report_day AS ReportDay,
       SUM(Debt) AS Debt,
       SUM(PayedDebt) AS PayedDebt
FROM (
    SELECT DATE_TRUNC('day', od.""Created"" - {interval}) + {interval} AS report_day,
           od.""Amount"" AS Debt,
           0 AS PayedDebt
    FROM ""OrderDebts"" od
    WHERE od.""Created"" BETWEEN @from AND @to

    UNION ALL

    SELECT DATE_TRUNC('day', pd.""Created"" - {interval}) + {interval},
           0,
           pd.""Amount""
    FROM ""PayedOrderDebts"" pd
    WHERE pd.""Created"" BETWEEN @from AND @to
) t
GROUP BY report_day
ORDER BY report_day DESC;";
        
        }


        /// <summary>
        /// Daily totals of uncanceled staff orders, shifted by the interval. Days with no orders
        /// produce no row.
        /// </summary>
        public static string GetPersonalOrdersGrouped(string interval)
        {
            return $@"
SELECT DATE_TRUNC('day', wpo.""Created"" - {interval}) + {interval} AS ReportDay,
       SUM(wpo.""Total"") AS Total
FROM ""WorkerPersonalOrders"" wpo
WHERE wpo.""Created"" BETWEEN @from AND @to AND wpo.""IsCanceled"" = FALSE
GROUP BY ReportDay
ORDER BY ReportDay DESC;
";
        }

    }

}
