/*
 * Builds the product create-or-update form from its markup; the code-behind adds no logic beyond
 * initialization.
 */
using TelviDor.Domain.Models;
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for CreateUpdateProductForServerView.xaml
    /// </summary>
    public partial class CreateUpdateProductForServerView : UserControl
    {
        /// <summary>
        /// Loads the controls declared in XAML.
        /// </summary>
        public CreateUpdateProductForServerView()
        {
            InitializeComponent();
        }
    }
}
