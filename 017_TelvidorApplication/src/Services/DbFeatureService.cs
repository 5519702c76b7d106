/*
 * Maps the device's subscription plan to its set of enabled features, treating a failed plan
 * lookup as no plan and therefore no features.
 */
using TelviDor.Infrastructure.Context;
using Telvidor.Application.Contract.Services;
using TelviDor.Shared.Licensing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Enumerations;

namespace Telvidor.Application.Services
{
    public sealed class DbFeatureService : IFeatureService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IAppDeviceService _appDeviceService;

        public DbFeatureService(TelviDorDbContext dbContext, IAppDeviceService appDeviceService)
        {
            _dbContext = dbContext;
            _appDeviceService = appDeviceService;
        }

        /// <summary>
        /// Every check fetches the plan again and rebuilds the set, so nothing is cached between
        /// calls.
        /// </summary>
        public async Task<bool> IsEnabled(Feature f) => (await All()).Contains(f);

        public async Task<HashSet<Feature>> All()
        {
            var subscriptionResult = await _appDeviceService.GetSubscriptionPlan();
            var plan = subscriptionResult.IsSuccess ? subscriptionResult.Value : SubscriptionPlan.None;
            // Enterprise and Advanced both get the full set, while None and any unlisted plan get
            // an empty set. Example: a failed lookup yields None, and IsEnabled then returns false
            // for every feature.
            var features = plan switch
            {
                SubscriptionPlan.Start => FeatureSets.Start,
                SubscriptionPlan.Standard => FeatureSets.Standart,
                SubscriptionPlan.Pro => FeatureSets.Pro,
                SubscriptionPlan.Enterprise => FeatureSets.All,
                SubscriptionPlan.Advanced => FeatureSets.All,
                _ => Array.Empty<Feature>().ToHashSet()
            };
            return features;
        }
        
    }
}
