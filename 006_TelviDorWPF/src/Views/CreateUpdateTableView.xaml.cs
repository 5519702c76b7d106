/*
 * Code-behind for another user control that only builds its XAML-declared content and adds no
 * logic.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для CreateUpdateTableView.xaml
    /// </summary>
    public partial class CreateUpdateTableView : UserControl
    {
        public CreateUpdateTableView()
        {
            this.InitializeComponent();
        }
    }
}
