using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для LoginView.xaml
    /// </summary>
    public partial class LoginView 
    {
        /// <summary>
        /// Markup only; sign-in logic comes from the bound view model.
        /// </summary>
        public LoginView()
        {
            InitializeComponent();
        }
    }
}
