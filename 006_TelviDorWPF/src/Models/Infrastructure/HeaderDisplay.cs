/*
 * Chooses whether a header shows its title or a progress bar.
 */
namespace TelviDor.WPF.Models.Infrastructure
{
    public enum HeaderDisplay
    {
        Tilte,
        ProgressBar
    }
}
