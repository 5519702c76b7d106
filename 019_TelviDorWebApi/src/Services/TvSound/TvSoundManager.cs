/*
 * Keeps one uploaded sound in a sounds folder under the web root and deletes sound files there by
 * name. The constructor creates the folder, so both SaveSound and DeleteSound can assume it
 * exists. SaveSound always writes the same file name, replacing any earlier sound.
 */
using System;
using System.IO;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Services.TvSound
{
    public class TVSoundManager : ITVSoundManager
    {
        public const string SoundName = "sound.mp3";
        private readonly ILogger<TVSoundManager> _logger;
        private string _path;
        private string _contentRoot;

        public TVSoundManager(IWebHostEnvironment webHostEnvironment, ILogger<TVSoundManager> logger)
        {
            _contentRoot = webHostEnvironment.WebRootPath;
            CreateDirectory();
            _logger = logger;
        }

        public void DeleteSound(string soundPath)
        {
            if (string.IsNullOrWhiteSpace(soundPath)) return;
            // Only the file name is kept, so a URL like "/sounds/sound.mp3" maps to sound.mp3
            // inside the sounds folder.
            var fileName = Path.GetFileName(soundPath);
            var path = Path.Combine(_path, fileName);
            if (File.Exists(path))
                File.Delete(path);
        }

        public string SaveSound(byte[] soundBytes)
        {
            try
            {
                File.WriteAllBytes(Path.Combine(_path, SoundName), soundBytes);
                return $"/sounds/{SoundName}";
            }
            catch (Exception e)
            {
                _logger.LogError(e.ToString());
            }
            // An empty string tells the caller that the write failed; the error has already been
            // logged.
            return string.Empty;
        }

        private void CreateDirectory()
        {
            _path = Path.Combine(_contentRoot, "sounds");
            if (!Directory.Exists(_path))
            {
                Directory.CreateDirectory(_path);
            }
        }
    }
}
