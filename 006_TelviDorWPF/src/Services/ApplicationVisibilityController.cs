/*
 * Exposes application mode flags from the provider passed as IRegEditValueProvider, plus cashback
 * availability and synchronization type loaded from IMagicApiService. The call-center, default and
 * food-point flags are read from the provider on each access. The two API-backed properties start
 * at false and the enum's default, and are set later by a task started in the constructor.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Extensions.Configuration;
using BarcodeLib;
using System.Runtime.CompilerServices;
using ModernWpf.Controls;
using TelviDor.WPF.Services;
using TelviDor.WPF.ViewModels;
using TelviDor.WPF.Stores;
using TelviDor.Domain.Entities;
using TelviDor.WPF.Helpers;
using TelviDor.WPF.Models.Infrastructure;
using static TelviDor.WPF.Helpers.NotificationHelper;
using Image = System.Windows.Controls.Image;
using Button = System.Windows.Controls.Button;
using TelviDor.Shared.Interfaces;
using TelviDor.Shared.Extensions;
using TelviDor.WPF.State.Accounts;
using TelviDor.API.Interfaces;
using TelviDor.Shared.Models;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Services;

namespace TelviDor.WPF.Services
{
    public class ApplicationVisibilityController : IApplicationVisibilityController
    {
        private readonly IRegEditValueProvider _regEditValueProvider;
        private readonly IMagicApiService _magicApiService;

        public SynchronizationType ApplicationSynchronizationType { get; set; }
        public bool IsApplicationWorksLikeCallCenter => _regEditValueProvider.IsCallCenter;
        /// <summary>
        /// The navigation button shows exactly when the application works in call-center mode.
        /// </summary>
        public bool ShowCallCenterNavigationButton => IsApplicationWorksLikeCallCenter;
        public bool IsDefault => _regEditValueProvider.IsDefault;
        public bool IsFoodPoint => _regEditValueProvider.IsFoodPoint;
        public bool CanUseCashbackSystem { get; private set; }

        public ApplicationVisibilityController(IRegEditValueProvider regEditValueProvider,
                                               IMagicApiService magicApiService)
        {
            _regEditValueProvider = regEditValueProvider;
            _magicApiService = magicApiService;

            // The task is not awaited, so the constructor returns before either API call
            // completes.
            _ = Task.Run(async () =>
            {
                CashbackState state = await _magicApiService.GetCashbackState();
                ApplicationSynchronizationType = await _magicApiService.GetApplicationSynchronizationType();
                // Set only after both awaits complete, so CanUseCashbackSystem stays false until
                // the synchronization type has also loaded.
                CanUseCashbackSystem = state.CanUseCashback;
            });
        }
    }
}
