/*
 * Code-behind for a WPF user control; construction just loads its XAML-declared content.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    public partial class DetailReturnOrderView : UserControl
    {
        public DetailReturnOrderView()
        {
            InitializeComponent();
        }
    }
}
