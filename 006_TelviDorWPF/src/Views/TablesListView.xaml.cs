/*
 * Code-behind for a user control with no logic beyond loading its XAML-declared content.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для TablesListView.xaml
    /// </summary>
    public partial class TablesListView : UserControl
    {
        public TablesListView()
        {
            this.InitializeComponent();
        }
    }
}
