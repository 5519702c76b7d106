/*
 * Code-behind for a WPF user control whose constructor only loads the XAML-defined list layout.
 */
using System.Windows;
using System.Windows.Controls;
using TelviDor.Domain.Common.Models;
using TelviDor.Domain.HallLayouts;
using TelviDor.Shared.Services;
using TelviDor.WPF.Services;
using TelviDor.WPF.ViewModels.HallLayout;
using Telvidor.Data.Schedule;
using Microsoft.Extensions.Logging;
using Prism.Services.Dialogs;

namespace TelviDor.WPF.Views;

public partial class HallLayoutsListView : UserControl
{
    public HallLayoutsListView()
    {
        // This must run first, because it creates the XAML's named elements before anything can
        // reference them.
        InitializeComponent();
    }
}
