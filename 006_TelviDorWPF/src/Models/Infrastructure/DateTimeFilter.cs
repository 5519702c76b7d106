/*
 * Filters by a date range in which each end's time of day comes from an "HH:mm" string. Changing
 * either a date or its time string rebuilds that date from its day plus the parsed hours and
 * minutes. The start gets seconds 0 and the end gets seconds 59, so a "23:59" end covers that
 * whole last minute. The constructor defaults the range to today, from 00:00 to 23:59:59.
 */
using TelviDor.WPF.ViewModels;
using System;
using System.Text.RegularExpressions;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class DateTimeFilter : ViewModelBase
    {
        public DateTimeFilter()
        {
            // When FromDate is set here, _fromTimeString is still null, so it parses to zero and
            // gives midnight. The time string assignment below then rebuilds the date again.
            FromDate = DateTime.Now;
            ToDate = DateTime.Now;
            FromTimeString = "00:00";
            ToTimeString = "23:59";
        }
        DateTime _fromDate;
        public DateTime FromDate
        {
            get { return _fromDate; }
            set { SetProperty(ref _fromDate, value, OnFromChanged); }
        }
        DateTime _toDate;
        public DateTime ToDate
        {
            get { return _toDate; }
            set { SetProperty(ref _toDate, value, OnToChanged); }
        }
        string _fromTimeString;
        public string FromTimeString
        {
            get { return _fromTimeString; }
            set { SetProperty(ref _fromTimeString, value, OnFromChanged); }
        }
        string _toTimeString;
        public string ToTimeString
        {
            get { return _toTimeString; }
            set { SetProperty(ref _toTimeString, value, OnToChanged); }
        }

        private void OnFromChanged()
        {
            var time = ParseString(_fromTimeString);
            // Assigning FromDate goes back through its setter and this callback. That second pass
            // computes an identical value.
            FromDate = new DateTime(
                FromDate.Year,
                FromDate.Month,
                FromDate.Day,
                time.Hours,
                time.Minutes,
                0);
        }

        private void OnToChanged()
        {
            var time = ParseString(_toTimeString);
            // Uses seconds 59, so "23:59" becomes 23:59:59 on the same day.
            ToDate = new DateTime(
                ToDate.Year,
                ToDate.Month,
                ToDate.Day,
                time.Hours,
                time.Minutes,
                59);
        }

        public static TimeSpan ParseString(string time)
        {
            if (string.IsNullOrWhiteSpace(time))
            {
                return new TimeSpan();
            }
            // The pattern finds the first two-digit, colon, two-digit match, so "12:45" gives 12
            // and 45. "9:30" does not match and gives 00:00. Out-of-range values carry over:
            // "10:75" gives a TimeSpan of 11:15, and "25:00" gives one day and one hour, which the
            // callers read as hour 1.
            Regex r = new Regex(@"(\d{2})+(\:)+(\d{2})");
            Match m = r.Match(time);
            int hours = 0;
            int minutes = 0;
            if (m.Success)
            {
                int.TryParse(m.Groups[1].Value, out hours);
                int.TryParse(m.Groups[3].Value, out minutes);
            }
            return new TimeSpan(hours, minutes, 0);
        }
    }
}
