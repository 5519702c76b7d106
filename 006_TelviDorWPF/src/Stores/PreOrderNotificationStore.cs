/*
 * Queues pre-order notifications pushed over SignalR and shows them as dialogs, one at a time. A
 * notification is shown only while no PreOrderModalStore dialog is open and the current account
 * holds the pre-order permission; otherwise it waits in the queue. A new push, an account state
 * change or a dialog closing each tries to show the next queued item, so the queue drains one
 * dialog after another. Dispose removes both event subscriptions.
 */
using TelviDor.Domain.Exceptions;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Models;
using TelviDor.WPF.Services;
using TelviDor.WPF.State;
using TelviDor.WPF.State.Accounts;
using TelviDor.WPF.ViewModels;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;

namespace TelviDor.WPF.Stores
{
    public class PreOrderNotificationStore : IDisposable
    {
        private readonly IAccountStore _accountStore;
        private readonly IDialogNavigationService _dialogNavigationService;
        private readonly PreOrderModalStore _preOrderModalStore;
        private readonly SignalRService _signalRService;
        /// <summary>
        /// Pending notifications keyed by PreOrderId; a later push for the same pre-order replaces
        /// the waiting entry instead of adding a second one.
        /// </summary>
        private ConcurrentDictionary<int, PreOrderNotificationDto> _notifications;

        /// <summary>
        /// Makes the check, the removal and the dialog call run for one caller at a time when
        /// several triggers fire together.
        /// </summary>
        private object _lock = new object();
        public PreOrderNotificationStore(
            IAccountStore accountStore,
            IDialogNavigationService dialogNavigationService,
            PreOrderModalStore preOrderModalStore,
            SignalRService signalRService)
        {
            _accountStore = accountStore;
            _dialogNavigationService = dialogNavigationService;
            _preOrderModalStore = preOrderModalStore;
            _signalRService = signalRService;

            _notifications = new ConcurrentDictionary<int, PreOrderNotificationDto>();

            _accountStore.StateChanged += _accountStore_StateChanged;
            _signalRService.PreOrderNotificationEvent += SignalRService_PreOrderNotificationEvent;
        }

        private void SignalRService_PreOrderNotificationEvent(PreOrderNotificationDto preOrderNotificationDto)
        {
            _notifications.AddOrUpdate(preOrderNotificationDto.PreOrderId, preOrderNotificationDto, (key, oldValue) => preOrderNotificationDto);

            DisplayNextNotification();
        }

        /// <summary>
        /// Lets notifications that arrived while no permitted account was current be shown once the
        /// account state changes.
        /// </summary>
        private void _accountStore_StateChanged()
        {
            DisplayNextNotification();
        }

        private void DisplayNextNotification()
        {
            // Returns early, without taking the lock, when nothing is queued.
            if (_notifications.IsEmpty)
                return;

            lock (_lock)
            {
                if (CanDisplayNotification())
                {
                    // Dictionary enumeration order is not defined, so the next pre-order shown is
                    // not necessarily the one that arrived first.
                    var notification = _notifications.FirstOrDefault();
                    // The entry is removed before the dialog opens, so later triggers cannot take
                    // the same entry.
                    _notifications.TryRemove(notification.Key, out var preOrderDto);
                    DisplayNotification(notification.Value);
                }
            }
        }

        private void DisplayNotification(PreOrderNotificationDto preOrderNotificationDto)
        {
            // The close callback ignores the dialog result and only moves on to the next queued
            // notification.
            _dialogNavigationService.ShowDialog<PreOrderNotificationViewModel, PreOrderModalStore, PreOrderNotificationDto>(preOrderNotificationDto,
                                                        new Action<ModelDialogParameter<PreOrderNotificationDto>>((callback) =>
                                                        {
                                                            DisplayNextNotification();
                                                        }));
        }

        private bool CanDisplayNotification()
        {
            // Both conditions must hold; a null CurrentAccount counts as not having the
            // permission.
            return !_preOrderModalStore.IsOpen && _accountStore.CurrentAccount?.HasPermission("Order.CanOperateWithPreOrder") == true;
        }

        public void Dispose()
        {
            _accountStore.StateChanged -= _accountStore_StateChanged;
            _signalRService.PreOrderNotificationEvent -= SignalRService_PreOrderNotificationEvent;
        }
    }
}
