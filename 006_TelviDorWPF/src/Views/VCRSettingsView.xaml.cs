using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for VCRSettingsView.xaml
    /// </summary>
    public partial class VCRSettingsView
    {
        /// <summary>
        /// InitializeComponent builds the tree from the XAML; named elements are null before it.
        /// </summary>
        public VCRSettingsView()
        {
            InitializeComponent();
        }
    }
}
