/*
 * WPF user control code-behind; apart from loading its XAML markup in the constructor it adds
 * nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for UpdateProductStopListView.xaml
    /// </summary>
    public partial class UpdateProductStopListView : UserControl
    {
        public UpdateProductStopListView()
        {
            InitializeComponent();
        }
    }
}
