using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для CreateUpdateHallView.xaml
    /// </summary>
    public partial class CreateUpdateHallView 
    {
        /// <summary>
        /// Markup only; behaviour comes from the bound view model.
        /// </summary>
        public CreateUpdateHallView()
        {
            InitializeComponent();
        }
    }
}
