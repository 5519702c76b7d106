/*
 * Says whether a window is undocked or docked to the left or right.
 */
using System.Windows;
using System.Windows.Shapes;
using Shape = System.Windows.Shapes.Shape;

namespace TelviDor.WPF.Helper
{
    public enum WindowDockPosition
    {
        Undocked,
        Left,
        Right
    }
}
