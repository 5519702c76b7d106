/*
 * Holds two PostgreSQL query texts for ingredient stock reporting, both read from the same
 * incoming and outgoing document tables. SQL builds one summary row per ingredient and warehouse,
 * with movement totals for a period and a remainder anchored on the latest inventory count.
 * SQLPerOne lists each single event for one ingredient in one warehouse over the period, in date
 * order. Both expect the caller to bind @from and @to, and then either the @ingredientIds and
 * @warehouseIds arrays or the single @ingredientId and @warehouseId values.
 */
using System;
using System.Linq;

namespace Telvidor.Application.SQLQueries
{
    public static class IngredientMovementQuery
    {
        public static string SQL = @"WITH last_inv AS (
    SELECT DISTINCT ON (iw.""IngredientId"", i.""WarehouseId"")
        iw.""IngredientId"",
        i.""WarehouseId"",
        i.""CreatedAt"" AS LastInvDate,
        iw.""ActualCount"" AS LastInvCount
    FROM ""InventoryWriteoffItems"" iw
    JOIN ""InventoryWriteoffs"" i ON i.""Id"" = iw.""InventoryWriteoffId""
    WHERE i.""InventoryStatus"" = 1
      AND i.""CreatedAt"" <= @to
    ORDER BY iw.""IngredientId"", i.""WarehouseId"", i.""CreatedAt"" DESC
),
period_inv AS (
    SELECT DISTINCT ON (iw.""IngredientId"", i.""WarehouseId"")
        iw.""IngredientId"",
        i.""WarehouseId"",
        i.""CreatedAt"" AS PeriodInvDate,
        iw.""ActualCount"" AS PeriodInvCount
    FROM ""InventoryWriteoffItems"" iw
    JOIN ""InventoryWriteoffs"" i ON i.""Id"" = iw.""InventoryWriteoffId""
    WHERE i.""InventoryStatus"" = 1
      AND i.""CreatedAt"" BETWEEN @from AND @to
    ORDER BY iw.""IngredientId"", i.""WarehouseId"", i.""CreatedAt"" DESC
),
movements AS (
    SELECT 
        i.""IngredientId"",
        inc.""WarehouseId"",
        inc.""Created"" AS MovementDate,
        i.""IncomedQuantity"" AS Quantity,
        (i.""IncomedQuantity"" * i.""Price"") AS Amount
    FROM ""IncomeItems"" i
    JOIN ""Incomes"" inc ON inc.""Id"" = i.""IncomeId""
    WHERE inc.""IncomeStatus"" = 1
      AND inc.""Created"" <= @to

    UNION ALL
    SELECT 
        m.""IngredientId"",
        mov.""FromWarehouseId"",
        mov.""AcceptedAt"",
        -m.""TotalQuantity"",
        -(m.""TotalQuantity"" * m.""Price"")
    FROM ""MovementItems"" m
    JOIN ""Movements"" mov ON mov.""Id"" = m.""MovementId""
    WHERE mov.""Status"" = 1
      AND mov.""AcceptedAt"" <= @to

    UNION ALL
    SELECT 
        m.""IngredientId"",
        mov.""ToWarehouseId"",
        mov.""AcceptedAt"",
        m.""TotalQuantity"",
        (m.""TotalQuantity"" * m.""Price"")
    FROM ""MovementItems"" m
    JOIN ""Movements"" mov ON mov.""Id"" = m.""MovementId""
    WHERE mov.""Status"" = 1
      AND mov.""AcceptedAt"" <= @to

    UNION ALL
    SELECT 
        spci.""IngredientId"",
        spcc.""FromWarehouseId"",
        spcc.""AcceptedAt"",
        -spci.""TotalCount"",
        -(spci.""TotalCount"" * spci.""SelfPrice"")
    FROM ""SemiProductCreationItems"" spci
    JOIN ""SemiProductCreationContainers"" spcc ON spcc.""Id"" = spci.""SemiProductCreationId""
    WHERE spcc.""Status"" = 1
      AND spcc.""AcceptedAt"" <= @to

    UNION ALL
    SELECT 
        spc.""IngredientId"",
        spcc.""ToWarehouseId"",
        spcc.""AcceptedAt"",
        (spc.""ContainerQuantity"" * spc.""PortionYield""),
        ((spc.""ContainerQuantity"" * spc.""PortionYield"") * spc.""SelfPrice"")
    FROM ""SemiProductCreations"" spc
    JOIN ""SemiProductCreationContainers"" spcc ON spcc.""Id"" = spc.""SemiProductCreationContainerId""
    WHERE spcc.""Status"" = 1
      AND spcc.""AcceptedAt"" <= @to

    UNION ALL
    SELECT 
        oci.""IngredientId"",
        oci.""WarehouseId"",
        oc.""Created"",
        -oci.""TotalConsumeCount"",
        -(oci.""TotalConsumeCount"" * oci.""SelfPrice"")
    FROM ""OrderOutComeItems"" oci
    JOIN ""OrderOutComes"" oc ON oc.""Id"" = oci.""OrderOutComeId""
    WHERE oc.""Created"" <= @to

    UNION ALL
    SELECT 
        iw.""IngredientId"",
        iw.""WarehouseId"",
        iw.""WriteoffAt"",
        -iw.""WriteoffCount"",
        -(iw.""WriteoffCount"" * iw.""IngredientSelfPrice"")
    FROM ""IngredientWriteoffs"" iw
    WHERE iw.""Status"" = 1
      AND iw.""WriteoffAt"" <= @to

    UNION ALL
    SELECT 
        iw.""IngredientId"",
        iw.""WarehouseId"",
        orderReturn.""ReturnDate"",
        orderReturnLine.""TotalConsumeCount"",
        (orderReturnLine.""TotalConsumeCount"" * orderReturnLine.""SelfPrice"")
    FROM ""OrderReturnIngredientLines"" orderReturnLine
    JOIN ""IngredientWarehouses"" iw on iw.""Id"" = orderReturnLine.""IngredientWarehouseId""
    JOIN ""OrderReturns"" orderReturn on orderReturn.""Id"" = orderReturnLine.""OrderReturnId""
    JOIN ""Orders"" o on o.""Id"" = orderReturn.""OrderId""
    WHERE orderReturn.""Status"" != 2
      AND orderReturn.""ReturnDate"" <= @to
      AND o.""IsCanceled"" = false

)
SELECT 
    mw.""IngredientId"",
    mw.""WarehouseId"",
    -- Приход/Расход за период
    SUM(CASE WHEN mw.MovementDate BETWEEN @from AND @to AND mw.Quantity > 0 THEN mw.Quantity ELSE 0 END) AS ""IncomeQuantity"",
    SUM(CASE WHEN mw.MovementDate BETWEEN @from AND @to AND mw.Quantity < 0 THEN ABS(mw.Quantity) ELSE 0 END) AS ""OutcomeQuantity"",
    SUM(CASE WHEN mw.MovementDate BETWEEN @from AND @to AND mw.Quantity > 0 THEN mw.Amount ELSE 0 END) AS ""IncomeAmount"",
    SUM(CASE WHEN mw.MovementDate BETWEEN @from AND @to AND mw.Quantity < 0 THEN ABS(mw.Amount) ELSE 0 END) AS ""OutcomeAmount"",
    -- Последняя инвентаризация в периоде
    COALESCE(period_inv.PeriodInvCount, 0) AS ""InventoryCount"",
    -- Остаток
    CASE 
        WHEN period_inv.PeriodInvDate IS NOT NULL THEN 
            period_inv.PeriodInvCount + SUM(CASE WHEN mw.MovementDate > period_inv.PeriodInvDate THEN mw.Quantity ELSE 0 END)
        WHEN last_inv.LastInvDate IS NOT NULL THEN
            last_inv.LastInvCount + SUM(CASE WHEN mw.MovementDate > last_inv.LastInvDate THEN mw.Quantity ELSE 0 END)
        ELSE
            SUM(mw.Quantity) -- если инвентаризации нет вообще
    END AS ""Remainder""

FROM movements mw
LEFT JOIN last_inv ON last_inv.""IngredientId"" = mw.""IngredientId"" AND last_inv.""WarehouseId"" = mw.""WarehouseId""
LEFT JOIN period_inv ON period_inv.""IngredientId"" = mw.""IngredientId"" AND period_inv.""WarehouseId"" = mw.""WarehouseId""
WHERE mw.""IngredientId"" = ANY(@ingredientIds) AND mw.""WarehouseId"" = ANY(@warehouseIds)
GROUP BY mw.""IngredientId"", mw.""WarehouseId"", last_inv.LastInvCount, last_inv.LastInvDate, period_inv.PeriodInvDate, period_inv.PeriodInvCount;
";

        /// <summary>
        /// Each branch tags its rows with a fixed Type: 0 income, 1 order outcome, 2 inventory, 3
        /// write-off, 4 transfer in, 5 transfer out, 6 semi-product in, 7 semi-product out, 8 order
        /// return. Income and Outcome are never negative: each branch fills one and sets the other
        /// to zero. The inventory branch splits WriteoffCount by sign, so a positive difference
        /// goes to Income and a negative one to Outcome as its absolute value. Id is the header
        /// document's Id, so several lines of one document share it. UNION ALL matches columns by
        /// position, so every branch must list the same eight columns in the same order. The outer
        /// ORDER BY sorts all events by date.
        /// </summary>
        public static string SQLPerOne = @"
SELECT * FROM (
    -- Приход (Income)
    SELECT 
        i.""Created"" AS Date,
        0 AS Type,
        iitem.""IncomedQuantity""::numeric AS Income,
        0::numeric AS Outcome,
        i.""Id"" AS Id,
        iitem.""Price""::numeric AS SelfPrice,
        i.""WarehouseId"" AS WarehouseId,
        w.""Title""::text AS WarehouseTitle
    FROM ""IncomeItems"" iitem
    JOIN ""Incomes"" i ON i.""Id"" = iitem.""IncomeId""
    JOIN ""Warehouses"" w ON w.""Id"" = i.""WarehouseId""
    WHERE iitem.""IngredientId"" = @ingredientId
      AND i.""WarehouseId"" = @warehouseId
      AND i.""IncomeStatus"" = 1
      AND i.""Created"" BETWEEN @from AND @to

    UNION ALL

    -- Перемещение OUT
    SELECT 
        m.""AcceptedAt"" AS Date,
        5 AS Type,
        0::numeric AS Income,
        mitem.""TotalQuantity""::numeric AS Outcome,
        m.""Id"" AS Id,
        mitem.""Price""::numeric AS SelfPrice,
        m.""FromWarehouseId"" AS WarehouseId,
        fw.""Title""::text AS WarehouseTitle
    FROM ""MovementItems"" mitem
    JOIN ""Movements"" m ON m.""Id"" = mitem.""MovementId""
    JOIN ""Warehouses"" fw ON fw.""Id"" = m.""FromWarehouseId""
    WHERE mitem.""IngredientId"" = @ingredientId
      AND m.""FromWarehouseId"" = @warehouseId
      AND m.""Status"" = 1
      AND m.""AcceptedAt"" BETWEEN @from AND @to

    UNION ALL

    -- Перемещение IN
    SELECT 
        m.""AcceptedAt"" AS Date,
        4 AS Type,
        mitem.""TotalQuantity""::numeric AS Income,
        0::numeric AS Outcome,
        m.""Id"" AS Id,
        mitem.""Price""::numeric AS SelfPrice,
        m.""ToWarehouseId"" AS WarehouseId,
        tw.""Title""::text AS WarehouseTitle
    FROM ""MovementItems"" mitem
    JOIN ""Movements"" m ON m.""Id"" = mitem.""MovementId""
    JOIN ""Warehouses"" tw ON tw.""Id"" = m.""ToWarehouseId""
    WHERE mitem.""IngredientId"" = @ingredientId
      AND m.""ToWarehouseId"" = @warehouseId
      AND m.""Status"" = 1
      AND m.""AcceptedAt"" BETWEEN @from AND @to

    UNION ALL

    -- Полуфабрикаты OUT
    SELECT 
        spcc.""AcceptedAt"" AS Date,
        7 AS Type,
        0::numeric AS Income,
        spci.""TotalCount""::numeric AS Outcome,
        spcc.""Id"" AS Id,
        spci.""SelfPrice""::numeric AS SelfPrice,
        spcc.""FromWarehouseId"" AS WarehouseId,
        fw.""Title""::text AS WarehouseTitle
    FROM ""SemiProductCreationItems"" spci
    JOIN ""SemiProductCreationContainers"" spcc ON spcc.""Id"" = spci.""SemiProductCreationId""
    JOIN ""Warehouses"" fw ON fw.""Id"" = spcc.""FromWarehouseId""
    WHERE spci.""IngredientId"" = @ingredientId
      AND spcc.""FromWarehouseId"" = @warehouseId
      AND spcc.""Status"" = 1
      AND spcc.""AcceptedAt"" BETWEEN @from AND @to

    UNION ALL

    -- Полуфабрикаты IN
    SELECT 
        spcc.""AcceptedAt"" AS Date,
        6 AS Type,
        (spc.""ContainerQuantity"" * spc.""PortionYield"")::numeric AS Income,
        0::numeric AS Outcome,
        spcc.""Id"" AS Id,
        spc.""SelfPrice""::numeric AS SelfPrice,
        spcc.""ToWarehouseId"" AS WarehouseId,
        tw.""Title""::text AS WarehouseTitle
    FROM ""SemiProductCreations"" spc
    JOIN ""SemiProductCreationContainers"" spcc ON spcc.""Id"" = spc.""SemiProductCreationContainerId""
    JOIN ""Warehouses"" tw ON tw.""Id"" = spcc.""ToWarehouseId""
    WHERE spc.""IngredientId"" = @ingredientId
      AND spcc.""ToWarehouseId"" = @warehouseId
      AND spcc.""Status"" = 1
      AND spcc.""AcceptedAt"" BETWEEN @from AND @to

    UNION ALL

    -- Списание
    SELECT 
        iw.""WriteoffAt"" AS Date,
        3 AS Type,
        0::numeric AS Income,
        iw.""WriteoffCount""::numeric AS Outcome,
        iw.""Id"" AS Id,
        iw.""IngredientSelfPrice""::numeric AS SelfPrice,
        iw.""WarehouseId"" AS WarehouseId,
        w.""Title""::text AS WarehouseTitle
    FROM ""IngredientWriteoffs"" iw
    JOIN ""Warehouses"" w ON w.""Id"" = iw.""WarehouseId""
    WHERE iw.""IngredientId"" = @ingredientId
      AND iw.""WarehouseId"" = @warehouseId
      AND iw.""Status"" = 1
      AND iw.""WriteoffAt"" BETWEEN @from AND @to


    UNION ALL
    SELECT 
        orderReturn.""ReturnDate"" as Date,
        8 AS Type,
        orderReturnLine.""TotalConsumeCount"" AS Income,
        0::numeric as Outcome,
        orderReturn.""Id"" as Id,

        orderReturnLine.""SelfPrice""::numeric AS SelfPrice,
        iw.""WarehouseId"" AS WarehouseId,
        w.""Title""::text AS WarehouseTitle

    FROM ""OrderReturnIngredientLines"" orderReturnLine
    JOIN ""IngredientWarehouses"" iw on iw.""Id"" = orderReturnLine.""IngredientWarehouseId""
    JOIN ""OrderReturns"" orderReturn on orderReturn.""Id"" = orderReturnLine.""OrderReturnId""
    JOIN ""Warehouses"" w ON w.""Id"" = iw.""WarehouseId""
    WHERE orderReturn.""Status"" != 2
      AND orderReturn.""ReturnDate"" BETWEEN @from AND @to
      AND iw.""IngredientId"" = @ingredientId
      AND iw.""WarehouseId"" = @warehouseId

    UNION ALL

    -- Заказы
    SELECT 
        oc.""Created"" AS Date,
        1 AS Type,
        0::numeric AS Income,
        oci.""TotalConsumeCount""::numeric AS Outcome,
        oc.""Id"" AS Id,
        oci.""SelfPrice""::numeric AS SelfPrice,
        oci.""WarehouseId"" AS WarehouseId,
        w.""Title""::text AS WarehouseTitle
    FROM ""OrderOutComeItems"" oci
    JOIN ""OrderOutComes"" oc ON oc.""Id"" = oci.""OrderOutComeId""
    JOIN ""Warehouses"" w ON w.""Id"" = oci.""WarehouseId""
    WHERE oci.""IngredientId"" = @ingredientId
      AND oci.""WarehouseId"" = @warehouseId
      AND oc.""Created"" BETWEEN @from AND @to

    UNION ALL

    -- Инвентаризация
    SELECT 
        inv.""CreatedAt"" AS Date,
        2 AS Type,
        CASE WHEN iwitem.""WriteoffCount"" > 0 THEN iwitem.""WriteoffCount""::numeric ELSE 0::numeric END AS Income,
        CASE WHEN iwitem.""WriteoffCount"" < 0 THEN ABS(iwitem.""WriteoffCount"")::numeric ELSE 0::numeric END AS Outcome,
        inv.""Id"" AS Id,
        iwitem.""IngredientSelfPrice""::numeric AS SelfPrice,
        inv.""WarehouseId"" AS WarehouseId,
        w.""Title""::text AS WarehouseTitle
    FROM ""InventoryWriteoffItems"" iwitem
    JOIN ""InventoryWriteoffs"" inv ON inv.""Id"" = iwitem.""InventoryWriteoffId""
    JOIN ""Warehouses"" w ON w.""Id"" = inv.""WarehouseId""
    WHERE iwitem.""IngredientId"" = @ingredientId
      AND inv.""WarehouseId"" = @warehouseId
      AND inv.""InventoryStatus"" = 1
      AND inv.""CreatedAt"" BETWEEN @from AND @to
) t
ORDER BY t.Date;
";
    }
}
