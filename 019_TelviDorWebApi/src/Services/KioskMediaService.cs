/*
 * Stores kiosk media files on disk under the base class's _path, optionally in a sub-folder, and
 * maps each file to a root-relative web path built from BaseFolderPath, the folder and the file
 * name. SaveFile writes and returns that path, FindFile returns it only if the file exists
 * (otherwise null), and DeleteUnusedFiles prunes one folder against a list of referenced paths.
 */
using TelviDor.WebApi.Services.Image;
using Microsoft.AspNetCore.Hosting;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TelviDor.WebApi.Services;

public class KioskMediaService : ImageServiceBase, IKioskMediaService
{
    public override string BaseFolderPath => "media/kiosk";

    public KioskMediaService(IWebHostEnvironment webHostEnvironment) : base(webHostEnvironment)
    {
        CreateDirectory();
    }

    public string FindFile(string fileName, string folder) =>
        File.Exists(ToLocalFile(fileName, folder)) ? ToPublicPath(fileName, folder) : null;

    public string SaveFile(byte[] bytes, string fileName, string folder)
    {
        var localFile = ToLocalFile(fileName, folder);
        // Creates a missing sub-folder on demand so WriteAllBytes does not throw for a new folder.
        // An existing file with the same name is overwritten.
        Directory.CreateDirectory(Path.GetDirectoryName(localFile));
        File.WriteAllBytes(localFile, bytes);
        return ToPublicPath(fileName, folder);
    }

    /// <summary>
    /// Deletes the files directly in the folder (the kiosk root when folder is null) whose name is
    /// not among usedPaths; sub-folders are left alone.
    /// </summary>
    public void DeleteUnusedFiles(IEnumerable<string> usedPaths, string folder)
    {
        var directory = string.IsNullOrEmpty(folder) ? _path : Path.Combine(_path, folder);
        if (!Directory.Exists(directory))
            return;

        // Names are compared without their folders, so a used entry
        // "/media/kiosk/categories/ab12.jpg" keeps ab12.jpg. Null or empty entries are dropped
        // first.
        var used = new HashSet<string>(usedPaths.Where(t => !string.IsNullOrEmpty(t)).Select(Path.GetFileName));
        foreach (var file in Directory.GetFiles(directory).Where(t => !used.Contains(Path.GetFileName(t))))
            File.Delete(file);
    }

    /// <summary>
    /// A null or empty folder puts the file straight under _path.
    /// </summary>
    private string ToLocalFile(string fileName, string folder) =>
        string.IsNullOrEmpty(folder) ? Path.Combine(_path, fileName) : Path.Combine(_path, folder, fileName);

    // The web path under wwwroot, e.g. /media/kiosk/categories/ab12.jpg.
    private string ToPublicPath(string fileName, string folder) =>
        "/" + string.Join("/", new[] { BaseFolderPath, folder, fileName }.Where(t => !string.IsNullOrEmpty(t)));
}
