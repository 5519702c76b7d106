/*
 * WPF user control code-behind; construction only loads the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    public partial class AddPrepaymentView : UserControl
    {
        public AddPrepaymentView()
        {
            InitializeComponent();
        }
    }
}
