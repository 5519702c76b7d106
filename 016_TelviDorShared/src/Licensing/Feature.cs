/*
 * Lists plan features and the service that answers whether one is on; both IsEnabled and All are
 * async.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.Shared.Licensing
{
    /// <summary>
    /// Parts of the program a subscription plan can include (see FeatureSets).
    /// </summary>
    public enum Feature
    {
        Tg,
        Debt,
        Warehouse,
        CoefficientAnalize,
        Service,
        Transactions,
        KDS,
        PreOrder,
        ReportIngredientMovement,
        Inventory,
        IngredientModule,
        AssignCourier,
        MultipleShifts,
        CourierReport,
        ProductsPerDaysReport,
        Income,
        WarehouseMovement
    }

    /// <summary>
    /// All returns a HashSet, so each feature appears at most once and a lookup by value is direct.
    /// </summary>
    public interface IFeatureService
    {
        Task<bool> IsEnabled(Feature f);
        Task<HashSet<Feature>> All();
    }
}
