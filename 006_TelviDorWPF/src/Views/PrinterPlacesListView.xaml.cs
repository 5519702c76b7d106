using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для PrinterPlacesListView.xaml
    /// </summary>
    public partial class PrinterPlacesListView 
    {
        /// <summary>
        /// Markup only; behaviour comes from the bound view model.
        /// </summary>
        public PrinterPlacesListView()
        {
            InitializeComponent();
        }
    }
}
