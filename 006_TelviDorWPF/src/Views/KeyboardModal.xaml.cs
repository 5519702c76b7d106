using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для KeyboardModal.xaml
    /// </summary>
    public partial class KeyboardModal : UserControl
    {
        public KeyboardModal()
        {
            // Loads the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
