/*
 * Code-behind for a UserControl; the constructor only creates the elements described in its XAML,
 * and nothing else runs here.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для LoyaltySettingsView.xaml
    /// </summary>
    public partial class LoyaltySettingsView : UserControl
    {
        public LoyaltySettingsView()
        {
            InitializeComponent();
        }
    }
}
