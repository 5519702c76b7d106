/*
 * Backs a UserControl with no logic of its own; the constructor loads the controls defined in the
 * matching XAML.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для CustomerSelectionModalView.xaml
    /// </summary>
    public partial class CustomerSelectionModalView : UserControl
    {
        public CustomerSelectionModalView()
        {
            InitializeComponent();
        }
    }
}
