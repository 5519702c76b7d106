/*
 * Code-behind for a WPF user control; the constructor only loads the XAML-declared elements, with
 * nothing else set up here.
 */
using System.Windows;
using System.Windows.Controls;
using TelviDor.WPF.Services;
using TelviDor.WPF.ViewModels;
using Telvidor.Data.Schedule.Models.Order;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Prism.Services.Dialogs;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for OrderReturnView.xaml
    /// </summary>
    public partial class OrderReturnView : UserControl
    {
        public OrderReturnView()
        {
            // Builds the XAML-defined elements; code that touches named controls must come after
            // this call.
            InitializeComponent();


        }
    }
}
