/*
 * Code-behind for a user control whose constructor just builds the content declared in its XAML.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для CreateUpdateProductView.xaml
    /// </summary>
    public partial class CreateUpdateProductView : UserControl
    {
        public CreateUpdateProductView()
        {
            this.InitializeComponent();
        }
    }
}
