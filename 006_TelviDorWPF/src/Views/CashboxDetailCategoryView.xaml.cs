/*
 * WPF user control code-behind with no logic of its own; everything it shows comes from its XAML
 * markup.
 */
using Microsoft.Extensions.Logging;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for CashboxDetailCategoryView.xaml
    /// </summary>
    public partial class CashboxDetailCategoryView : UserControl
    {
        public CashboxDetailCategoryView()
        {
            InitializeComponent();
        }
    }
}
