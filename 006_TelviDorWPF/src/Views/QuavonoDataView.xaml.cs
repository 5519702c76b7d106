/*
 * Code-behind for a WPF user control whose constructor does nothing beyond loading the elements
 * declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using TelviDor.Shared.Services;
using TelviDor.WPF.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
namespace TelviDor.WPF.Views;

public partial class QuavonoDataView : UserControl
{
    public QuavonoDataView()
    {
        InitializeComponent();
    }
}
