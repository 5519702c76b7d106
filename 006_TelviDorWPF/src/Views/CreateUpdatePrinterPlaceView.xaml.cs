/*
 * Code-behind that does nothing beyond loading the components defined in markup for the printer
 * place view.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для CreateUpdatePrinterPlaceView.xaml
    /// </summary>
    public partial class CreateUpdatePrinterPlaceView 
    {
        public CreateUpdatePrinterPlaceView()
        {
            InitializeComponent();
        }
    }
}
