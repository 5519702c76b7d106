/*
 * Code-behind for a WPF user control; the constructor just loads its XAML markup, with no other
 * logic.
 */
using System.Windows;
using System.Windows.Controls;
using TelviDor.Domain.Entities;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for UnionTablesView.xaml
    /// </summary>
    public partial class UnionTablesView : UserControl
    {
        public UnionTablesView()
        {
            InitializeComponent();
        }
    }
}
