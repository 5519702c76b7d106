/*
 * Marks an object as being in its initial state through a settable flag.
 */
namespace TelviDor.WPF.Models.Infrastructure
{
    public interface IInitial
    {
        bool IsInitial { get; set; }
    }
}
