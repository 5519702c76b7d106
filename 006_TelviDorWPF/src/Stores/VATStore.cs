/*
 * Keeps the VAT percentage fetched from the application API, loading it once at construction and
 * again on each account state change.
 */
using TelviDor.API.Interfaces;
using TelviDor.WPF.State.Accounts;
using System;
using System.Threading.Tasks;

namespace TelviDor.WPF.Stores
{
    public class VATStore
    {
        private readonly IApplicationApiService _applicationApiService;
        private decimal _vatValue = 0m;
        public decimal VatPercent => _vatValue;

        public VATStore(IApplicationApiService applicationApiService, IAccountStore accountStore)
        {
            accountStore.StateChanged += AccountStore_StateChanged;
            _applicationApiService = applicationApiService;

            // Not awaited, so VatPercent reads 0 until the first load finishes.
            Task.Run(LoadVatValue);
        }

        private void AccountStore_StateChanged()
        {
            // The returned task is not awaited here.
            LoadVatValue();
        }

        public async Task LoadVatValue()
        {
            // Any exception from the call leaves _vatValue at its previous value, which is 0 if no
            // load has succeeded.
            try
            {
                var resFromServerVAT = await _applicationApiService.GetVAT();
                _vatValue = resFromServerVAT.VATPercent;
            }
            catch (Exception)
            {
            }
        }
    }
}
