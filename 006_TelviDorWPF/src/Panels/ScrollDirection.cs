/*
 * Axis choice for scrolling panels: vertical or horizontal.
 */
namespace TelviDor.WPF.Panels
{
    public enum ScrollDirection
    {
        Vertical,
        Horizontal
    }
}
