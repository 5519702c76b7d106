/*
 * Runs anydesk-run.ps1 from the application's base directory through a hidden PowerShell process
 * with no profile and the -AsAdmin switch. A message box is shown instead when the script is
 * missing or the process cannot be started.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace TelviDor.WPF.Helpers
{
    public class AnyDeskRunner
    {
        public static void RunAnyDesk()
        {
            string scriptPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "anydesk-run.ps1");

            if (!File.Exists(scriptPath))
            {
                System.Windows.MessageBox.Show("Файл anydesk-run.ps1 не найден", "AnyDesk");
                return;
            }

            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = "powershell.exe",
                Arguments = $"-NoProfile -ExecutionPolicy Bypass -File \"{scriptPath}\" -AsAdmin",
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden
            };

            try
            {
                // The process is not waited on, so errors raised inside the script never reach
                // this catch; only failures to start PowerShell do.
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Ошибка запуска AnyDesk: {ex.Message}", "AnyDesk");
            }
        }
    }
}
