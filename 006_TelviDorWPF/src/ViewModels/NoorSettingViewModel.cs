/*
 * Edits the settings of a delivery aggregator of type Noor. It keeps an enabled flag and a set of
 * selectable payment methods. OnDialogOpen must run first: it stores the setting object and ticks
 * the methods found in its JSON Settings string. ExecuteConfirmCommand writes the flag back onto
 * that same object, replaces Settings with freshly serialized selections, and sends it to the API.
 * On success, the updated object is returned as the dialog result.
 */
using TelviDor.API;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Stores;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class NoorSettingViewModel : ItemDialogViewModelBase<DeliveryAggregatorSetting>
    {
        private bool _isEnabled;
        private bool _displayUrlTextbox;
        /// <summary>
        /// The setting passed to OnDialogOpen. It is changed in place on confirm and returned as
        /// the dialog result.
        /// </summary>
        private DeliveryAggregatorSetting _setting;
        private readonly IApiClient _apiClient;

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public bool DisplayUrlTextbox
        {
            get => _displayUrlTextbox;
            set => SetProperty(ref _displayUrlTextbox, value);
        }

        public IEnumerable<SelectableItem<DeliveryAggregatorPaymentMethod>> Methods { get; set; }

        public NoorSettingViewModel(ModalNavigationStore storeBase, IApiClient apiClient) : base(storeBase)
        {
            // Every method that GenerateNoorMethods yields starts unselected. OnDialogOpen then
            // ticks the ones already stored.
            Methods = DeliveryAggregatorPaymentMethod.GenerateNoorMethods().Select(t => new SelectableItem<DeliveryAggregatorPaymentMethod>(t, false)).ToList();
            _apiClient = apiClient;
        }

        public override async Task ExecuteConfirmCommand()
        {
            var hasAny = Methods.Any(t => t.IsSelected);
            // A disabled aggregator may be saved with no methods, but an enabled one needs at
            // least one method selected.
            if (IsEnabled && !hasAny)
            {
                MessageBox.Show("Хотябы 1 тип оплаты должно быть выбрано");
                return;
            }

            _setting.IsEnabled = IsEnabled;
            var noorSettings = new NoorSettings
            {
                PaymentMethods = Methods.Where(t => t.IsSelected).Select(t => t.Entity.Value).ToList()
            };
            
            _setting.Settings = JsonConvert.SerializeObject(noorSettings);
            
            try
            {
                var result = await _apiClient.UpdateDeliveryAggregatorSetting(_setting);
                if (result != null &&
                    result.IsSuccess)
                {
                    CloseDialogOnSuccess(_setting);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        public override void OnDialogOpen(DeliveryAggregatorSetting model)
        {
            // Any other aggregator type is refused before any state is set.
            if (model.Type != DeliveryAggregatorType.Noor)
            {
                throw new ArgumentException("Type is not noor");
            }

            _setting = model;

            try
            {
                // A null or "null" JSON string deserializes to null and is replaced by empty
                // settings. A missing method list is replaced by an empty list, so the loop below
                // unticks everything.
                var settings = JsonConvert.DeserializeObject<NoorSettings>(model.Settings) ?? new NoorSettings();
                settings.PaymentMethods = settings.PaymentMethods ?? new List<string>();
            
                foreach (var item in Methods)
                {
                    // A method is ticked when its Value appears in the stored list.
                    item.IsSelected = settings.PaymentMethods.Any(t => t == item.Entity.Value);
                }

                // If parsing throws, this line is skipped, and IsEnabled keeps its earlier value.
                IsEnabled = model.IsEnabled;
            }
            catch (Exception)
            {
            
            }
        }
    }
}
