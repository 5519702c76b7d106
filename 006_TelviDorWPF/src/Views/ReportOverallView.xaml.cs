/*
 * Code-behind for a WPF user control that keeps no state; everything it shows is declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using TelviDor.WPF.Resources.CustomCommand;
using TelviDor.WPF.Extentions;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for ReportOverallView.xaml
    /// </summary>
    public partial class ReportOverallView : UserControl
    {
        public ReportOverallView()
        {
            InitializeComponent();
        }


    }
}
