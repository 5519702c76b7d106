/*
 * Group number plus a last-in-group flag, both raising property change notifications.
 */
using System.ComponentModel;

namespace TelviDor.WPF.Models.Infrastructure
{
    public interface IGroupingNumber : INotifyPropertyChanged
    {
        int GroupNumber { get; set; }
        bool IsLastGroupMemeber { get; set; }
    }
}
