/*
 * Fills the shift-start print layout with the shift's start time, the worker name and the shift
 * id, then returns the layout's flow document. Before that it looks up a top logo image and either
 * sizes and shows it or removes its container, depending on printer settings.
 */
using TelviDor.Domain.Entities;
using TelviDor.WPF.Services;
using TelviDor.Shared.Models;
using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace TelviDor.WPF.PrinterView
{
    /// <summary>
    /// Interaction logic for ShiftStartedPrintView.xaml
    /// </summary>
    public partial class ShiftStartedPrintView : UserControl
    {
        public ShiftStartedPrintView()
        {
            InitializeComponent();
        }

        public System.Windows.Documents.FlowDocument Initialize(PrinterSetting printerSetting, ReportWorkerShiftModel model)
        {
            LogoTopHandler(printerSetting);
            // For example, this prints as "2024-03-05 14:07" in 24-hour time.
            Created.Text = model.Created.ToString("yyyy-MM-dd HH:mm");
            Worker.Text = model.WorkerFIO;
            ShiftId.Text = model.WorkerShiftId.ToString();
            return fd;
        }

        private void LogoTopHandler(PrinterSetting printerSetting)
        {
            try
            {
                var directory = new DirectoryInfo(PrintImageProvider.Table);
                // Matches a file whose name without extension is exactly "TOP", whatever its
                // extension.
                var logoFile = directory.GetFiles().FirstOrDefault(x => Path.GetFileNameWithoutExtension(x.Name) == "TOP");

                // With no such file, the logo container stays in the document with no image.
                if (logoFile is null)
                    return;

                var logo = new BitmapImage(new Uri(logoFile.FullName));

                if (printerSetting.ShowLogoTop)
                {
                    LogoTop.Height = printerSetting.LogoTopHeigth;
                    LogoTop.Width = printerSetting.LogoTopWidth;
                    LogoTop.Source = logo;
                }
                else
                {
                    // Removing the container keeps the disabled logo from leaving an empty block
                    // in the printout.
                    fd.Blocks.Remove(LogoTopContainer);
                    return;
                }
            }
            catch (Exception) { }
        }

    }
}
