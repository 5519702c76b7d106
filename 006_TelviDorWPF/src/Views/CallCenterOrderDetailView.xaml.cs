namespace TelviDor.WPF.Views;

/// <summary>
/// Interaction logic for CallCenterOrderDetailView.xaml
/// </summary>
public partial class CallCenterOrderDetailView
{
    /// <summary>
    /// Builds the controls declared in CallCenterOrderDetailView.xaml; named elements are null
    /// before this.
    /// </summary>
    public CallCenterOrderDetailView()
    {
        InitializeComponent();
    }
}
