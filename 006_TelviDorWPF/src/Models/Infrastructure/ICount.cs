/*
 * Exposes a settable double Count that raises property change notifications.
 */
namespace TelviDor.WPF.Models.Infrastructure
{
    public interface ICount : System.ComponentModel.INotifyPropertyChanged
    {
        double Count { get; set; }
    }
}
