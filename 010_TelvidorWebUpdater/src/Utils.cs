/*
 * Locates updater.zip and the folder it lives in, which is the parent of the folder holding the
 * executing assembly and is also where the updater extracts the archive.
 */
using TelviDor.Shared.Services;
using System.IO;
using System.Reflection;

namespace Telvidor.Web.Updater
{
    public  static class Utils
    {
        public  const string UpdaterFile = "updater.zip";

        public  static bool HasUpdaterFileFile()
        {
            if (File.Exists(Path.Combine(GetFullPath(), UpdaterFile)))
            {
                return true;
            }
            return false;
        }

        public  static string GetFullPath()
        {
            string path = GetPath();
              return MoveUp(path, 1);
        }

        private  static string GetPath()
        {
            Assembly assemb = Assembly.GetExecutingAssembly();
            string fileName = Path.GetFileName(assemb.Location);

            // Removing the file name leaves the folder with its trailing separator, e.g.
            // C:\srv\bin\Updater.exe gives C:\srv\bin\.
            string actualLocation = assemb.Location.Replace(fileName, "");
            return actualLocation;
        }

        public  static string MoveUp(string path, int noOfLevels)
        {
            // Trailing separators are trimmed first; otherwise GetParent of C:\srv\bin\ would
            // return C:\srv\bin itself rather than C:\srv.
            string par = path.TrimEnd(new char[]
            {
                '/',
                '\\'
            });
            for (int i = 0; i < noOfLevels; i++)
            {
                par = Directory.GetParent(par).ToString();
            }
            return par;
        }
    }
}
