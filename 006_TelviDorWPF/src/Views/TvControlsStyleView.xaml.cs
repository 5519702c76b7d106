/*
 * Code-behind for the TV controls style view; it only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for TvControlsStyleView.xaml
    /// </summary>
    public partial class TvControlsStyleView : UserControl
    {
        public TvControlsStyleView()
        {
            InitializeComponent();
        }
    }
}
