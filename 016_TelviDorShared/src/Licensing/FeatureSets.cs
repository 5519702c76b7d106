/*
 * License tiers as feature sets: Start holds only Tg, Standart holds nine features, Pro holds
 * those nine plus AssignCourier, MultipleShifts, CourierReport and ProductsPerDaysReport, and All
 * holds every Feature value. The tier sets are written out by hand, so Pro stays a superset only
 * if a feature added to Standart is also added to Pro. All picks up new enum members on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.Shared.Licensing
{
    public static class FeatureSets
    {
        public static readonly HashSet<Feature> Start = new()
        {
            Feature.Tg
        };
        public static readonly HashSet<Feature> Standart = new()
        {
            Feature.Warehouse,
            Feature.Debt,
            Feature.CoefficientAnalize,
            Feature.Service,
            Feature.Tg,
            Feature.Transactions,
            Feature.KDS,
            Feature.PreOrder,
            Feature.ReportIngredientMovement
        };
        
        public static readonly HashSet<Feature> Pro = new()
        {
            Feature.Warehouse,
            Feature.Debt,
            Feature.KDS,
            Feature.AssignCourier,
            Feature.MultipleShifts,
            Feature.Transactions,
            Feature.PreOrder,
            Feature.CoefficientAnalize,
            Feature.CourierReport,
            Feature.ProductsPerDaysReport,
            Feature.Tg,
            Feature.Service,
            Feature.ReportIngredientMovement
        };

        public static readonly HashSet<Feature> All = Enum.GetValues(typeof(Feature)).Cast<Feature>().ToHashSet();
    }
}
