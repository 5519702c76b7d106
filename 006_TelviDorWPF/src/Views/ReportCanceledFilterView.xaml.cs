/*
 * Code-behind for a WPF user control that only loads its XAML-declared layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    public partial class ReportCanceledFilterView : UserControl
    {
        public ReportCanceledFilterView()
        {
            InitializeComponent();
        }
    }
}
