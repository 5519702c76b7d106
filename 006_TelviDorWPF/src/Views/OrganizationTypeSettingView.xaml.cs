/*
 * Code-behind for a WPF user control that adds no behaviour; its constructor only loads the
 * XAML-declared interface.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for OrganizationTypeSettingView.xaml
    /// </summary>
    public partial class OrganizationTypeSettingView : UserControl
    {
        public OrganizationTypeSettingView()
        {
            InitializeComponent();
        }
    }
}
