/*
 * Loads call center data at startup according to role flags read from the provider: Initialize
 * decides whether to load at all, and LoadCallCenterData picks which calls to make. The order
 * check and the recipe and ingredient update run one after the other, never at the same time.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.Services;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.Services
{
    //Контроллер для работы над данной версией программы Колл Центра
    public class CallCenterValueController : ICallCenterValueController
    {
        private readonly IRegEditValueProvider _reesterValueProvider;
        private readonly ICallCenterOrderApiService _callCenterOrderApiService;
        private readonly ICallCenterItemApiService _callCenterItemApiService;

        public CallCenterValueController(
            IRegEditValueProvider reesterValueProvider,
            ICallCenterOrderApiService callCenterOrderApiService,
            ICallCenterItemApiService callCenterItemApiService)
        {
            _reesterValueProvider = reesterValueProvider;
            _callCenterOrderApiService = callCenterOrderApiService;
            _callCenterItemApiService = callCenterItemApiService;
        }

        public async Task Initialize()
        {
            // A main application that is neither call center nor food point loads nothing here,
            // even though LoadCallCenterData would update its recipes.
            if (_reesterValueProvider.IsCallCenter || _reesterValueProvider.IsFoodPoint)
                await LoadCallCenterData();

        }

        public async Task LoadCallCenterData()
        {
            if (_reesterValueProvider.IsCallCenter)
                await _callCenterOrderApiService.CheckNewCreatedOrder();

            if (_reesterValueProvider.IsMainApplication)
                await _callCenterItemApiService.UpdateRecipesAndIngredients();
        }

    }
    
}
