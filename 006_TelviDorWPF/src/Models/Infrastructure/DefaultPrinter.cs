/*
 * Keeps one printer name as the entire content of printer.txt in the user's Personal folder and
 * caches it in a static field. The static constructor creates the file if it is absent. Name reads
 * the file lazily while the cache is null, and SavePrinterName overwrites the file and then
 * updates the cache. Read and save errors are swallowed, which leaves the cache as it was.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class DefaultPrinter
    {
        public static string filePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.Personal), "printer.txt");

        static string _name;
        public static string Name
        {
            get
            {
                // An empty file reads as an empty string, not null, so later accesses use the
                // cache. A failed read leaves null, so the next access tries again.
                if (_name == null)
                {
                    ReadPrinterName();
                }
                return _name;
            }
        }

        static DefaultPrinter()
        {
            CreateFile();
        }

        public static void LoadPrinterName()
        {
            ReadPrinterName();
        }

        public static void ReadPrinterName()
        {
            try
            {
                using (StreamReader sr = new StreamReader(filePath))
                {
                    _name = sr.ReadToEnd();
                }
            }
            catch (Exception)
            {
            }
        }

        public async static Task SavePrinterName(string name)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    using (var fileStream = File.Open(filePath, FileMode.Create)) { }
                }
                // Passing false overwrites instead of appending. The cache changes only after the
                // write finishes without throwing.
                using (StreamWriter sw = new StreamWriter(filePath, false))
                {
                    await sw.WriteAsync(name);
                    _name = name;
                }
            }
            catch (Exception)
            {
            }
        }

        public static void CreateFile()
        {
            if (!File.Exists(filePath))
            {
                // File.Create returns an open stream, and disposing it at once releases the handle
                // so later readers and writers can open the file.
                File.Create(filePath).Dispose();
            }
        }
    }
}
