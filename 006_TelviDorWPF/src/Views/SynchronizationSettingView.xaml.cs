/*
 * Code-behind for a WPF user control with no state; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

using TelviDor.WPF.Extentions;
using TelviDor.WPF.Resources.CustomCommand;


namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for SynchronizationSettingView.xaml
    /// </summary>
    public partial class SynchronizationSettingView : UserControl
    {
        public SynchronizationSettingView()
        {
            // This method is generated from the XAML file.
            InitializeComponent();
        }
    }
}
