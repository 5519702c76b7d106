/*
 * Delegate signature for handlers that receive a ContainerOverrideEventArgs payload.
 */
namespace TelviDor.WPF.Controls
{
    public delegate void ContainerOverrideEventHandler(object sender, ContainerOverrideEventArgs e);
}
