/*
 * Turns payment methods loaded from the API into view models and keeps them in three lists: every
 * method, the methods offered at the cash box, and a short list of default cash, default card and
 * the first cashless method. A SignalR change event fetches a fresh set in the background but only
 * stores it, and LoadData later applies it through Initialize, so the lists change only when a
 * caller asks. Methods are told apart by comparing their GuidId with the constants below. The
 * QuavonoEnabled setting hides the QUAVONO_GUID method from the cash-box list and from the
 * cashless pick.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Services;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WPF.Stores
{
    public class PaymentMethodStore
    {
        private const string QUAVONO_GUID = "C4AAD2B3-8D99-4BD2-9647-8806136556CF";
        private const string CASH_GUID = "59FFAC8D-ACE5-4758-8FB7-6C1F69713C37";
        private const string CARD_GUID = "3C9889C8-1A85-4172-B3BA-0B0C91F05411";

        /// <summary>
        /// Latest set fetched after a change event that is waiting for LoadData; null means nothing
        /// is pending.
        /// </summary>
        private IEnumerable<GetPaymentMethodDto> _newPaymentMethods;
        private readonly IPaymentMethodApiService _paymentMethodApiService;
        private readonly ILogger<PaymentMethodStore> _logger;
        private readonly SignalRService _signalRService;
        private readonly GlobalApplicationSettingStore _globalApplicationSettingStore;

        private readonly List<PaymentMethodViewModel> _allPaymentMethods;
        private readonly List<PaymentMethodViewModel> _cashBoxpaymentMethods;
        private readonly List<PaymentMethodViewModel> _paymentMethodsByTypes;
        public IEnumerable<PaymentMethodViewModel> AllPaymentMethods => _allPaymentMethods;
        public IEnumerable<PaymentMethodViewModel> CashboxPaymentMethods => _cashBoxpaymentMethods;
        public IEnumerable<PaymentMethodViewModel> PaymentMethodsByTypes => _paymentMethodsByTypes;
        public PaymentMethodStore(IPaymentMethodApiService paymentMethodApiService,
                                  ILogger<PaymentMethodStore> logger,
                                  SignalRService signalRService,
                                  GlobalApplicationSettingStore globalApplicationSettingStore)
        {
            _paymentMethodApiService = paymentMethodApiService;
            _logger = logger;
            _signalRService = signalRService;
            _globalApplicationSettingStore = globalApplicationSettingStore;

            _allPaymentMethods = new List<PaymentMethodViewModel>();
            _cashBoxpaymentMethods = new List<PaymentMethodViewModel>();
            _paymentMethodsByTypes = new List<PaymentMethodViewModel>();

            _signalRService.PaymentMethodChangedEvent += _signalRService_PaymentMethodChangedEvent;
        }

        /// <summary>
        /// Runs on each payment-method change push; the fetch is not awaited, and its result is
        /// only stored, not applied to the lists.
        /// </summary>
        private void _signalRService_PaymentMethodChangedEvent()
        {
            _paymentMethodApiService.GetCashboxPaymetMethods().ContinueWith(t =>
            {
                if (t.IsCompleted)
                {
                    _newPaymentMethods = t.Result;
                }
            });
        }

        /// <summary>
        /// Applies a pending set once and then clears it, so a second call with no new push leaves
        /// the lists as they are.
        /// </summary>
        public void LoadData()
        {
            if (_newPaymentMethods != null)
            {
                Initialize(_newPaymentMethods);
                _newPaymentMethods = null;
            }
        }

        /// <summary>
        /// Rebuilds all three lists from scratch. Example: cash, card, the QUAVONO_GUID cashless
        /// method and another cashless method X, all available on POS, with QuavonoEnabled off.
        /// AllPaymentMethods then holds all four, the cash-box list holds cash, card and X in
        /// PaymentType order, and PaymentMethodsByTypes holds cash, card and X.
        /// </summary>
        public void Initialize(IEnumerable<GetPaymentMethodDto> getPaymentMethodDtos)
        {
            _paymentMethodsByTypes.Clear();
            _allPaymentMethods.Clear();
            _cashBoxpaymentMethods.Clear();

            // This list keeps the input order and ignores both the Quavono setting and
            // IsAvailableOnPos.
            _allPaymentMethods.AddRange(getPaymentMethodDtos.Select(t => new PaymentMethodViewModel(t)));

            foreach (var paymentMethod in getPaymentMethodDtos.OrderBy(t => t.PaymentType))
            {
                if (!_globalApplicationSettingStore.QuavonoEnabled && paymentMethod.GuidId == QUAVONO_GUID)
                    continue;

                if (paymentMethod.IsAvailableOnPos)
                    _cashBoxpaymentMethods.Add(new PaymentMethodViewModel(paymentMethod));
            }

            // The order of these three picks fixes the order of PaymentMethodsByTypes: cash, then
            // card, then cashless.
            var cash = GetDefaultCash();
            if (cash != null)
                _paymentMethodsByTypes.Add(cash);

            var card = GetDefaultCard();
            if (card != null)
                _paymentMethodsByTypes.Add(card);

            var cashless = GetCashlessPaymentMethod(getPaymentMethodDtos);
            if (cashless != null)
                _paymentMethodsByTypes.Add(cashless);

        }

        /// <summary>
        /// Returns the first cashless method available on POS, in input order, skipping the
        /// QUAVONO_GUID method while the setting is off; returns null when none is left.
        /// </summary>
        private PaymentMethodViewModel GetCashlessPaymentMethod(IEnumerable<GetPaymentMethodDto> getPaymentMethodDtos)
        {
            foreach (var getPaymentMethodDto in getPaymentMethodDtos.Where(t => t.PaymentType == PaymentType.Cashless && t.IsAvailableOnPos))
            {
                if (getPaymentMethodDto.GuidId == QUAVONO_GUID && !_globalApplicationSettingStore.QuavonoEnabled)
                    continue;

                return new PaymentMethodViewModel(getPaymentMethodDto);
            }
            return null;
        }

        /// <summary>
        /// Searches AllPaymentMethods, so Initialize must already have run with a method carrying
        /// CASH_GUID; First throws InvalidOperationException when nothing matches.
        /// </summary>
        public PaymentMethodViewModel GetDefaultCash()
        {
            return _allPaymentMethods.First(t => t.GuidId == CASH_GUID);
        }
        /// <summary>
        /// Same precondition as GetDefaultCash, but for CARD_GUID.
        /// </summary>
        public PaymentMethodViewModel GetDefaultCard()
        {
            return _allPaymentMethods.First(t => t.GuidId == CARD_GUID);
        }
        /// <summary>
        /// Returns the Id of the QUAVONO_GUID method whatever the setting says, or 0 when that
        /// method isn't loaded.
        /// </summary>
        public int GetQuavonoIdOrDefault()
        {
            return _allPaymentMethods.FirstOrDefault(t => t.GuidId == QUAVONO_GUID)?.Id ?? 0;
        }
    }
}
