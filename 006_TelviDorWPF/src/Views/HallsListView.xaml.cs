/*
 * Code-behind for a user control that only calls InitializeComponent, so all its layout and
 * bindings come from XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для HallsListView.xaml
    /// </summary>
    public partial class HallsListView : UserControl
    {
        public HallsListView()
        {
            this.InitializeComponent();
        }
    }
}
