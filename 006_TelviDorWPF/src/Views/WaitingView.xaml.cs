using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для WaitingView.xaml
    /// </summary>
    public partial class WaitingView : UserControl
    {
        /// <summary>
        /// Has no code of its own; the waiting indicator is defined in the XAML.
        /// </summary>
        public WaitingView()
        {
            this.InitializeComponent();
        }
    }
}
