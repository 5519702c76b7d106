/*
 * Builds the Regos settings view from its markup; the code-behind only initializes the declared
 * components.
 */
using TelviDor.WPF.Helpers;
using Microsoft.Win32;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for RegosSetting.xaml
    /// </summary>
    public partial class RegosSetting : UserControl
    {
        public RegosSetting()
        {
            InitializeComponent();
        }
    }
}
