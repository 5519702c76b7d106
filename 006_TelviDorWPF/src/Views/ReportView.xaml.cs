using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for ReportDebtView.xaml
    /// </summary>
    public partial class ReportDebtView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML and wires its named elements, so any code touching
        /// them must follow this call.
        /// </summary>
        public ReportDebtView()
        {
            InitializeComponent();
        }
    }


    /// <summary>
    /// Interaction logic for ReportCourierView.xaml
    /// </summary>
    public partial class ReportCourierView : UserControl
    {
        /// <summary>
        /// This view only loads its markup; this file sets no DataContext and handles no events.
        /// </summary>
        public ReportCourierView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Interaction logic for ReportOrderPerDayView.xaml
    /// </summary>
    public partial class ReportOrderPerDayView : UserControl
    {
        /// <summary>
        /// Markup loading only; no behaviour in this file.
        /// </summary>
        public ReportOrderPerDayView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Interaction logic for ReportByOrderTypesView.xaml
    /// </summary>
    public partial class ReportByOrderTypesView : UserControl
    {
        /// <summary>
        /// Markup loading only; no behaviour in this file.
        /// </summary>
        public ReportByOrderTypesView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Interaction logic for ReportWorkerShiftView.xaml
    /// </summary>
    public partial class ReportWorkerShiftView : UserControl
    {
        /// <summary>
        /// Markup loading only; no behaviour in this file.
        /// </summary>
        public ReportWorkerShiftView()
        {
            InitializeComponent();
        }
    }
}
