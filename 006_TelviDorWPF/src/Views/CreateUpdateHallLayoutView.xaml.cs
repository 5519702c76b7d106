/*
 * Code-behind for a WPF user control whose constructor only builds the visual tree declared in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using TelviDor.Domain.HallLayouts;
using TelviDor.WPF.ViewModels.HallLayout;
namespace TelviDor.WPF.Views;

public partial class CreateUpdateHallLayoutView : UserControl
{
    public CreateUpdateHallLayoutView()
    {
        InitializeComponent();

    }
}
