/*
 * Code-behind for a WPF user control whose construction only loads its XAML markup.
 */
using TelviDor.WPF.ViewModels;
using System.Windows;
using System.Windows.Controls;


namespace TelviDor.WPF.Views
{
    public partial class NoorEvalView : UserControl
    {
        public NoorEvalView()
        {
            InitializeComponent();
        }
    }
}
