/*
 * Exposes the choice between cash and card as two boolean flags for binding, and derives
 * PaymentMethod from them. Each flag setter raises PaymentMethodChangedEvent through the
 * SetProperty callback. Setting one flag does not clear the other, so PaymentMethod decides by
 * precedence.
 */
using TelviDor.Domain.Enumerations;
using TelviDor.WPF.ViewModels;
using System;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class PaymentMethodBooleanGroup : ViewModelBase
    {
        public event Action PaymentMethodChangedEvent;
        public PaymentMethod PaymentMethod
        {
            get
            {
                // Cash wins when both flags are true. When neither flag is set, the getter throws.
                if (CashSelected)
                {
                    return PaymentMethod.Cash;
                }
                if (CardSelected)
                {
                    return PaymentMethod.Card;
                }

                throw new Exception("PaymentMethodBooleanGroup");
            }
        }
        public bool CashSelected
        {
            get
            {
                return _cashSelected;
            }
            set
            {
                SetProperty(ref _cashSelected, value, () => PaymentMethodChanged());
            }
        }
        public bool CardSelected
        {
            get
            {
                return _cardSelected;
            }
            set
            {
                SetProperty(ref _cardSelected, value, () => PaymentMethodChanged());
            }
        }


        public PaymentMethodBooleanGroup(PaymentMethod defaultPamentMethod)
        {
            // Any value other than Card selects cash. No handler can be attached before the
            // constructor finishes, so this initial selection raises the event to nobody.
            switch (defaultPamentMethod)
            {
                case PaymentMethod.Cash:
                    CashSelected = true;
                    break;
                case PaymentMethod.Card:
                    CardSelected = true;
                    break;
                default:
                    CashSelected = true;
                    break;
            }
        }

        private bool _cashSelected;
        private bool _cardSelected;

        private void PaymentMethodChanged()
        {
            PaymentMethodChangedEvent?.Invoke();
        }
    }
}
