/*
 * Holds the customer-screen settings and runs the media slideshow for the second monitor. Load
 * fetches the settings from the API, replaces the media list, makes sure the slideshow loop is
 * running and raises SettingChanged. A SignalR settings-change push calls Load again without
 * awaiting it. The loop runs as a thread pool task: it cycles through the media by Priority and
 * raises MediaChanged whenever CurrentMedia moves to a different path, until StopSlideShow clears
 * the flag and cancels the token.
 */
using TelviDor.API;
using TelviDor.WPF.Services;
using TelviDor.WPF.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WPF.Stores
{
    public class SecondMonitorStore : IDisposable
    {
        public event Action MediaChanged;
        public bool DisplayChanged { get; set; }
        public bool DisplayDiscount { get; set; }
        public IEnumerable<ScreenMediaItemViewModel> ScreenMediaItemViewModels { get; set; }

        /// <summary>
        /// True while a slideshow loop is meant to run; it stops StartSlideShow from launching a
        /// second loop.
        /// </summary>
        private bool _slideShow;

        public string CurrentMedia { get; private set; }
        public event Action SettingChanged;

        public CancellationTokenSource _tokenSource;
        private readonly IApiClient _apiClient;
        private readonly SignalRService _signalRService;

        public SecondMonitorStore(IApiClient apiClient, SignalRService signalRService)
        {
            _apiClient = apiClient;
            _signalRService = signalRService;
            ScreenMediaItemViewModels = new List<ScreenMediaItemViewModel>();

            _signalRService.CustomerScreenSettingChanged += _signalRService_CustomerScreenSettingChanged;
        }

        private void _signalRService_CustomerScreenSettingChanged()
        {
            Load();
        }

        public async Task Load()
        {
            var setting = await _apiClient.GetScreenSetting();
            DisplayChanged = setting.DisplayChange;
            DisplayDiscount = setting.DisplayDiscount;
            // This is a deferred query: each slideshow pass re-runs it and builds fresh view
            // models from the same media list.
            ScreenMediaItemViewModels = setting.MediaList.Select(t => new ScreenMediaItemViewModel(t));
            // Does nothing when the loop is already running; the running loop picks up the new
            // list on its next pass.
            StartSlideShow();
            SettingChanged?.Invoke();
        }

        public void StartSlideShow()
        {
            if (_slideShow)
            {
                return;
            }
            _slideShow = true;
            _tokenSource = new CancellationTokenSource();
            var token = _tokenSource.Token;
            Task.Run(() => StartSlideShowInner(token));
        }

        public void StopSlideShow()
        {
            _slideShow = false;
            // Cancelling ends the current Task.Delay with an exception that the loop catches; the
            // while check then sees the cleared flag and exits.
            _tokenSource?.Cancel();
        }

        private async Task StartSlideShowInner(CancellationToken token)
        {
            while (_slideShow && !token.IsCancellationRequested)
            {
                // Reset on each pass, so the first slide raises MediaChanged even when it matches
                // the last slide shown.
                CurrentMedia = null;
                try
                {

                    // Example: A (priority 1, 3 seconds) and B (priority 2, 5 seconds) show A for
                    // 3 seconds, then B for 5 seconds, then repeat.
                    var slides = ScreenMediaItemViewModels.OrderBy(t => t.Priority);

                    foreach (var item in slides)
                    {
                        if (CurrentMedia != item.Path)
                        {
                            CurrentMedia = item.Path;
                            // Raised from the background task, not from the UI thread.
                            MediaChanged?.Invoke();
                        }
                        await Task.Delay(TimeSpan.FromSeconds(item.Duration), token);
                    }

                }
                catch (Exception)
                {
                }
            }
        }

        public void Dispose()
        {
            _signalRService.CustomerScreenSettingChanged -= _signalRService_CustomerScreenSettingChanged;
        }
    }
}
