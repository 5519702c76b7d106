/*
 * Makes an existing INavigationService available as an ILogoNavigationService too, passing each
 * Navigate call to it unchanged.
 */
using TelviDor.WPF.Services;

namespace TelviDor.WPF.HostBuilders
{
    public class LogoNavigationAdapter : ILogoNavigationService, INavigationService
    {
        private readonly INavigationService _innerService;

        // Наш сервис требует тот же самый Navigate
        public LogoNavigationAdapter(INavigationService innerService)
        {
            _innerService = innerService;
        }

        public void Navigate()
        {
            // Просто вызываем внутренний сервис
            _innerService.Navigate();
        }
    }
}
