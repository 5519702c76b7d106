/*
 * Collects caller phone numbers from Asterisk call-up events meant for this workstation and
 * forgets them after a few minutes. Start subscribes to SignalRService and launches a background
 * sweep loop. The event handler, the sweep and RemovePhoneNumber each touch PhoneNumbers under
 * _lock, and Dispose unsubscribes and stops the loop.
 */
using TelviDor.Shared.Models;
using TelviDor.WPF.Models;
using TelviDor.WPF.Services;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WPF.Stores
{
    public class AsteriskStore : IDisposable
    {
        private readonly SignalRService _signalRService;
        private readonly ILogger<AsteriskStore> _logger;
        private readonly IApplicationSettingService _applicationSettingService;
        public List<AsteriskPhoneNumber> PhoneNumbers { get; set; }
        private bool _loop = true;
        private object _lock = new object();
        public AsteriskStore(SignalRService signalRService, ILogger<AsteriskStore> logger, IApplicationSettingService applicationSettingService)
        {
            _signalRService = signalRService;
            _logger = logger;
            _applicationSettingService = applicationSettingService;

            PhoneNumbers = new List<AsteriskPhoneNumber>();
        }
        /// <summary>
        /// Nothing is received until Start is called; the sweep runs on a thread-pool task that is
        /// not awaited.
        /// </summary>
        public void Start()
        {
            _signalRService.AsteriskCallUpEvent += AsteriskCallUpEvent;

            Task.Run(async () => await HandleDeletingNumbers());
        }
        /// <summary>
        /// Every minute, removes numbers added two or more minutes ago, so an entry lives between
        /// two and three minutes. For example, one added 30 seconds after a sweep is 90 seconds old
        /// at the next sweep and kept, then 150 seconds old and removed. _loop is checked only
        /// between delays, so the loop ends up to a minute after Dispose.
        /// </summary>
        private async Task HandleDeletingNumbers()
        {
            while (_loop)
            {
                await Task.Delay(TimeSpan.FromMinutes(1));
                lock (_lock)
                {
                    PhoneNumbers.RemoveAll(t => t.AddedAt <= DateTime.Now.AddMinutes(-2));
                }
            }
        }
        /// <summary>
        /// Keeps a number only when the call's device id matches ApplicationSetting.AsteriskId, the
        /// number is not blank and it is not already held. Without loaded settings, every call is
        /// ignored after logging.
        /// </summary>
        private void AsteriskCallUpEvent(AsteriskCallUp asteriskCallUp)
        {
            _logger.LogInformation("Phone {PhoneNumber} with operatorId: {OperatorId}", asteriskCallUp.CallerPhoneNumber, asteriskCallUp.AsteriskDeviceId);

            if (_applicationSettingService.ApplicationSetting == null)
                return;

            lock (_lock)
            {
                if (_applicationSettingService.ApplicationSetting.AsteriskId == asteriskCallUp.AsteriskDeviceId && !string.IsNullOrWhiteSpace(asteriskCallUp.CallerPhoneNumber))
                {
                    if (!PhoneNumbers.Any(f => f.PhoneNumber == asteriskCallUp.CallerPhoneNumber))
                        PhoneNumbers.Add(new AsteriskPhoneNumber(asteriskCallUp.CallerPhoneNumber));
                }
            }

        }
        /// <summary>
        /// Strips every "+998" from the argument and removes each stored number containing the
        /// rest. For example, "+998901234567" removes both "901234567" and "998901234567".
        /// </summary>
        public void RemovePhoneNumber(string phoneNumber)
        {
            if (string.IsNullOrWhiteSpace(phoneNumber))
                return;

            lock (_lock)
            {
                phoneNumber = phoneNumber.Replace("+998", "");
                PhoneNumbers.RemoveAll(t => t.PhoneNumber.Contains(phoneNumber));
            }
        }

        public void Dispose()
        {
            _signalRService.AsteriskCallUpEvent -= AsteriskCallUpEvent;
            _loop = false;
        }
    }
    /// <summary>
    /// AddedAt is stamped with local time on creation and is what the sweep compares against.
    /// </summary>
    public class AsteriskPhoneNumber
    {
        public AsteriskPhoneNumber(string phoneNumer)
        {
            PhoneNumber = phoneNumer;
            AddedAt = DateTime.Now;
        }
        public DateTime AddedAt { get; set; }
        public string PhoneNumber { get; set; }
    }
}
