/*
 * Code-behind for a UserControl whose constructor only builds the visual tree declared in its XAML
 * markup.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для AttachToCustomerCardModal.xaml
    /// </summary>
    public partial class AttachToCustomerCardModal : UserControl
    {
        public AttachToCustomerCardModal()
        {
            InitializeComponent();
        }
    }
}
