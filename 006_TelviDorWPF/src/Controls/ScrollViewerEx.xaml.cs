/*
 * A wheel preview left unhandled after base processing is marked handled and raised again from
 * this viewer as a bubbling MouseWheel with the same device, timestamp and delta.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelviDor.WPF.Controls;

public class ScrollViewerEx : ScrollViewer
{
    protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
    {
        base.OnPreviewMouseWheel(e);

        if (!e.Handled)
        {
            e.Handled = true;
            RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = this
            });
        }
    }
}
