/*
 * Loads tariffs and a service's rate schedule through the API, shows the schedule as a 24-row grid
 * of hours by weekday, lets the user paint selected cells with a tariff, and turns the grid back
 * into a DTO. LoadData fetches tariffs once, giving each a color from a queue, then loads the
 * schedule or starts an empty one and calls InitializeCollect to rebuild the rows. Grid columns
 * are tied to weekday properties by PropertyColumnAttribute numbers 1 to 7, which GetRateSchedule
 * finds by reflection for both TariffSelected and GetRateScheduleItem. DataGridLoaded must run
 * before TariffSelected, and LoadData before Get or IsValid, since they read the stored DataGrid
 * and _rateSchedule.
 */
using TelviDor.API;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Models;
using TelviDor.WPF.Extensions;
using Prism.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Telvidor.Data.Schedule;
using TelviDor.Shared.Time;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Extenstions;

namespace TelviDor.WPF.ViewModels
{
    public class ServiceRateScheduleViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by the DataGridLoaded command, and TariffSelected reads its selection and
        /// items.
        /// </summary>
        private DataGrid _dataGrid;
        /// <summary>
        /// Gives each tariff a color in queue order when tariffs are first loaded.
        /// </summary>
        private RateScheduleColorContainer _RateScheduleColorContainer;
        private readonly IApiClient _apiClient;
        /// <summary>
        /// Schedule from the last LoadData, or an empty one; its Id is copied into Get's result and
        /// into every item.
        /// </summary>
        private RateScheduleDto _rateSchedule;
        private bool _useMinimumDuration;
        /// <summary>
        /// Only TimeOfDay is read back in Get; null when minimum duration is off.
        /// </summary>
        private DateTime? _minimumDuration;
        private DateTime _timingStep;

        public ObservableCollection<RateScheduleTableViewModel> RateScheduleViewModels { get; set; }
        public ObservableCollection<RateScheduleTariff> Tariffs { get; set; }
        public bool UseMinimumDuration
        {
            get => _useMinimumDuration;
            set
            {
                // Turning the flag off clears MinimumDuration, so Get then sends a null minimum
                // duration; turning it on leaves the value alone.
                SetProperty(ref _useMinimumDuration, value, () =>
                {
                    if (!value)
                    {
                        MinimumDuration = null;
                    }
                });
            }
        }
        public DateTime? MinimumDuration
        {
            get => _minimumDuration;
            set
            {
                SetProperty(ref _minimumDuration, value);
            }
        }
        /// <summary>
        /// Only TimeOfDay of this value goes into the saved schedule.
        /// </summary>
        public DateTime TimingStep
        {
            get => _timingStep;
            set => SetProperty(ref _timingStep, value);
        }
        public ICommand DataGridLoaded { get; set; }
        public ICommand TariffSelectedCommand { get; set; }

        public ServiceRateScheduleViewModel(IApiClient apiClient)
        {
            RateScheduleViewModels = new ObservableCollection<RateScheduleTableViewModel>();
            Tariffs = new ObservableCollection<RateScheduleTariff>();
            // The view passes its DataGrid through this command so selected cells can be read
            // later.
            DataGridLoaded = new DelegateCommand<DataGrid>(dt =>
            {
                _dataGrid = dt;
            });
            _apiClient = apiClient;
            _RateScheduleColorContainer = new RateScheduleColorContainer();
            TariffSelectedCommand = new DelegateCommand<RateScheduleTariff>(TariffSelected);
            // One-minute default, the same value LoadData uses when no schedule is found.
            TimingStep = DateTimeFilter.BuildDateAndTime(DateTime.Now, TimeSpan.FromMinutes(1));
        }

        /// <summary>
        /// Writes the tariff's id, price and color into every valid selected cell. Column
        /// DisplayIndex is used directly as the PropertyColumn number, so DisplayIndex 1 is Monday;
        /// reordering grid columns changes which day is written.
        /// </summary>
        void TariffSelected(RateScheduleTariff tariff)
        {
            if (tariff == null)
            {
                return;
            }

            foreach (DataGridCellInfo item in _dataGrid.SelectedCells)
            {
                if (item.IsValid)
                {
                    int rowIndex = _dataGrid.Items.IndexOf(item.Item);
                    int colIndex = item.Column.DisplayIndex;

                    // Items indexes start at 0 but Row numbers start at 1, so item index 0 becomes
                    // Row 1, the 00:00 to 01:00 row.
                    rowIndex++;
                    var row = RateScheduleViewModels.FirstOrDefault(f => f.Row == rowIndex);

                    // Column 0 is skipped, as it has no PropertyColumn number.
                    if (row != null && colIndex != 0)
                    {
                        var rateScheduleViewModel = row.GetRateSchedule(colIndex);
                        // GetRateSchedule throws for a column number with no property, such as 8,
                        // and returns null when the property holds null.
                        if (rateScheduleViewModel == null)
                            throw new ArgumentNullException($"Could cast col {colIndex} row {rowIndex} into {nameof(RateScheduleViewModel)}");

                        rateScheduleViewModel.TariffId = tariff.Tariff.Id;
                        rateScheduleViewModel.Price = tariff.Tariff.Price;
                        rateScheduleViewModel.Color = tariff.Color;
                    }
                }
            }
        }
        public async Task LoadData(int serviceId)
        {
            // Tariffs are fetched only on the first call, so each keeps the same color across
            // later loads.
            if (Tariffs.Count == 0)
            {
                var tariffs = await _apiClient.GetAllTariffs();
                Tariffs.AddRange(tariffs.Select(f => new RateScheduleTariff(f, _RateScheduleColorContainer.Get())));
            }

            // Cleared so a previous service's schedule is not kept when the new one is missing.
            _rateSchedule = null;
            // A serviceId of 0 skips the API call and falls through to an empty schedule.
            if (serviceId != 0)
            {
                _rateSchedule = await _apiClient.GetServiceRateSchedule(serviceId);

                if (_rateSchedule != null)
                {
                    TimingStep = DateTimeFilter.BuildDateAndTime(DateTime.Now, _rateSchedule.TimingStep);
                    // Setting this to false also clears MinimumDuration through the setter.
                    UseMinimumDuration = _rateSchedule.MinimumDuration.HasValue;
                    if (UseMinimumDuration)
                    {
                        MinimumDuration = DateTimeFilter.BuildDateAndTime(DateTime.Now, _rateSchedule.MinimumDuration.Value);
                    }
                }
            }
            // Covers both serviceId 0 and the API returning null.
            if (_rateSchedule == null)
            {
                _rateSchedule = new RateScheduleDto();
                TimingStep = DateTimeFilter.BuildDateAndTime(DateTime.Now, TimeSpan.FromMinutes(1));
                UseMinimumDuration = false;
            }

            
            InitializeCollect(_rateSchedule);
        }
        /// <summary>
        /// Builds one row per hour, 0..23, replacing any rows already in RateScheduleViewModels.
        /// </summary>
        public void InitializeCollect(RateScheduleDto rateScheduleDto)
        {
            RateScheduleViewModels.Clear();
            // Replaces a null item list with an empty one on the passed DTO itself, so Map always
            // has a list.
            if (rateScheduleDto.RateScheduleItems == null)
            {
                rateScheduleDto.RateScheduleItems = new List<RateScheduleItemDto>();
            }

            var rateScheduleFilter = new RateScheduleFilter(rateScheduleDto.RateScheduleItems.Map(), null);
            int row = 0;

            for (int hours = 0; hours < 24; hours++)
            {
                var startHours = hours;
                var endHours = hours + 1;

                // For the last hour, endHours is 24 and is shown as 00, so hours 23 gives the
                // title "23:00  -  00:00".
                string endHoursFormater = endHours == 24 ? "00" : endHours.ToString();
                string title = $"{startHours:00}:00  -  {endHoursFormater}:00";

                var startTime = new TimeSpan(startHours, 0, 0);
                // A TimeSpan end of 24 hours wraps to zero, matching the title.
                var endTime = new TimeSpan(endHours == 24 ? 0 : endHours, 0, 0);

                var filter = rateScheduleFilter.WithInterval(startTime, endTime);

                RateScheduleTableViewModel rateScheduleTableViewModel = new RateScheduleTableViewModel()
                {
                    Start = startTime,
                    End = endTime,
                    Monday = FromRateFilter(filter.GetOrDefault(DayOfWeek.Monday)),
                    Thursday = FromRateFilter(filter.GetOrDefault(DayOfWeek.Thursday)),
                    Tuesday = FromRateFilter(filter.GetOrDefault(DayOfWeek.Tuesday)),
                    Friday = FromRateFilter(filter.GetOrDefault(DayOfWeek.Friday)),
                    Saturday = FromRateFilter(filter.GetOrDefault(DayOfWeek.Saturday)),
                    Sunday = FromRateFilter(filter.GetOrDefault(DayOfWeek.Sunday)),
                    Wednesday = FromRateFilter(filter.GetOrDefault(DayOfWeek.Wednesday)),
                    Interval = title,
                    Row = ++row
                };

                RateScheduleViewModels.Add(rateScheduleTableViewModel);
            }
        }

        /// <summary>
        /// Copies a filter result into a cell and colors it with the matching tariff's brush, or
        /// Transparent when no loaded tariff has that id, for example TariffId 0.
        /// </summary>
        RateScheduleViewModel FromRateFilter(RateScheduleFilterResult rateScheduleFilter)
        {
            var rateViewModel = new RateScheduleViewModel(rateScheduleFilter.TariffId,
                rateScheduleFilter.TariffTitle,
                rateScheduleFilter.Price,
                rateScheduleFilter.Day);

            var tariff = Tariffs.FirstOrDefault(f => f.Tariff.Id == rateScheduleFilter.TariffId);
            rateViewModel.Color = tariff == null ? new SolidColorBrush(Colors.Transparent) : tariff.Color;

            return rateViewModel;
        }

        /// <summary>
        /// MinimumDuration is null when UseMinimumDuration is off, because the setter clears it.
        /// </summary>
        public RateScheduleDto Get()
        {
            RateScheduleDto rateScheduleDto = new RateScheduleDto()
            {
                Id = _rateSchedule.Id,
                MinimumDuration = MinimumDuration?.TimeOfDay,
                TimingStep = TimingStep.TimeOfDay,
                RateScheduleItems = GetRateScheduleItem().ToArray()
            };

            return rateScheduleDto;
        }

        /// <summary>
        /// Yields 24 rows times 7 columns, which is 168 items, each carrying its row's Start and
        /// End and the cell's own day and tariff id. Each enumeration reruns the reflection lookup
        /// per cell.
        /// </summary>
        IEnumerable<RateScheduleItemDto> GetRateScheduleItem()
        {
            foreach (RateScheduleTableViewModel table in RateScheduleViewModels)
            {
                for (int i = 1; i <= 7; i++)
                {
                    // Columns 1 to 7 map to Monday through Sunday through the attributes on
                    // RateScheduleTableViewModel.
                    var rateScheduleViewModel = table.GetRateSchedule(i);

                    yield return new RateScheduleItemDto()
                    {
                        Day = rateScheduleViewModel.DayOfWeek,
                        End = table.End,
                        RateScheduleId = _rateSchedule.Id,
                        Start = table.Start,
                        TariffId = rateScheduleViewModel.TariffId
                    };
                }
            }
        }

        /// <summary>
        /// Fails when any of the 168 generated items has TariffId 0, and leaves errorMessage empty
        /// on success.
        /// </summary>
        public bool IsValid(out string errorMessage)
        {
            errorMessage = "";
            if (GetRateScheduleItem().Any(f => f.TariffId == 0))
            {
                errorMessage = "Не все дни были выбраны";
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// One grid row for a one-hour interval, with a 1-based Row number and one cell per weekday.
    /// </summary>
    public class RateScheduleTableViewModel
    {
        public Int32 Row { get; set; }
        public String Interval { get; set; }
        public TimeSpan Start { get; set; }
        public TimeSpan End { get; set; }

        /// <summary>
        /// These numbers are what GetRateSchedule matches, and they must line up with the grid's
        /// DisplayIndex for TariffSelected to write the right day.
        /// </summary>
        [PropertyColumn(1)]
        public RateScheduleViewModel Monday { get; set; }
        [PropertyColumn(2)]
        public RateScheduleViewModel Tuesday { get; set; }
        [PropertyColumn(3)]
        public RateScheduleViewModel Wednesday { get; set; }
        [PropertyColumn(4)]
        public RateScheduleViewModel Thursday { get; set; }
        [PropertyColumn(5)]
        public RateScheduleViewModel Friday { get; set; }
        [PropertyColumn(6)]
        public RateScheduleViewModel Saturday { get; set; }
        [PropertyColumn(7)]
        public RateScheduleViewModel Sunday { get; set; }

        /// <summary>
        /// Scans the public properties for PropertyColumnAttribute and takes the first whose Column
        /// equals the argument. It throws when no property has that number. The result is null if
        /// the property is unset or holds another type.
        /// </summary>
        public RateScheduleViewModel GetRateSchedule(int column)
        {
            var columnInfo = GetType()
                 .GetProperties()
                 .Select(t => new { Attribute = t.GetCustomAttributes(typeof(PropertyColumnAttribute), true), Property = t })
                 .Where(t => t.Attribute != null && t.Attribute.Any())
                 .Select(t => new { Attribute = t.Attribute.First() as PropertyColumnAttribute, Property = t.Property })
                 .FirstOrDefault(t => t.Attribute.Column == column);

            if (columnInfo == null)
            {
                throw new ArgumentException($"Can not find property for column {column}");
            }

            return columnInfo.Property.GetValue(this) as RateScheduleViewModel;
        }
    }

    /// <summary>
    /// One cell of the grid. Price and Color raise change notifications through SetProperty.
    /// TariffId, TariffTitle and DayOfWeek are plain properties and raise none when changed.
    /// </summary>
    public class RateScheduleViewModel : ViewModelBase
    {
        private decimal _price;
        private SolidColorBrush _Color;

        public RateScheduleViewModel(int tariffId, string tariffTitle, decimal price, DayOfWeek dayOfWeek)
        {
            TariffId = tariffId;
            Price = price;
            DayOfWeek = dayOfWeek;
            TariffTitle = tariffTitle;
        }

        public DayOfWeek DayOfWeek { get; set; }
        public int TariffId { get; set; }
        public string TariffTitle { get; set; }
        public decimal Price
        {
            get => _price;
            set => SetProperty(ref _price, value);
        }
        public SolidColorBrush Color
        {
            get => _Color;
            set => SetProperty(ref _Color, value);
        }
    }

    /// <summary>
    /// Marks a property with the grid column number that GetRateSchedule looks up.
    /// </summary>
    public class PropertyColumnAttribute : Attribute
    {
        public int Column { get; set; }
        public PropertyColumnAttribute(int column)
        {
            Column = column;
        }
    }

    /// <summary>
    /// Pairs a tariff from the API with the brush used to paint its cells.
    /// </summary>
    public class RateScheduleTariff
    {
        public RateScheduleTariff(TariffDto tariff, SolidColorBrush color)
        {
            Color = color;
            Tariff = tariff;
        }
        public SolidColorBrush Color { get; set; }

        public TariffDto Tariff { get; set; }
    }

    /// <summary>
    /// Seven brushes, handed out once each in order.
    /// </summary>
    class RateScheduleColorContainer
    {
        Queue<SolidColorBrush> _colors;
        public RateScheduleColorContainer()
        {
            _colors = new Queue<SolidColorBrush>();
            _colors.Enqueue(new SolidColorBrush(Colors.Red));
            _colors.Enqueue(new SolidColorBrush(Colors.Green));
            _colors.Enqueue(new SolidColorBrush(Colors.Blue));
            _colors.Enqueue(new SolidColorBrush(Colors.Yellow));
            _colors.Enqueue(new SolidColorBrush(Colors.Orange));
            _colors.Enqueue(new SolidColorBrush(Colors.Aqua));
            _colors.Enqueue(new SolidColorBrush(Colors.Brown));
        }
        /// <summary>
        /// After seven calls the queue is empty and every further tariff gets a new Transparent
        /// brush, the same color FromRateFilter gives cells with no matching tariff.
        /// </summary>
        public SolidColorBrush Get()
        {
            if (_colors.Count > 0 && _colors.Peek() != null)
            {
                return _colors.Dequeue();
            }
            return new SolidColorBrush(Colors.Transparent);

        }
    }
}
