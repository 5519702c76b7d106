/*
 * Update check result with the required version and URL.
 */
namespace TelviDor.Shared.DTO
{
    public class UpdaterUpdateInfo
    {
        /// <summary>
        /// Returns a fresh instance with the flag false, leaving version and URL null.
        /// </summary>
        public static UpdaterUpdateInfo NoNeedUpdate() => new UpdaterUpdateInfo { IsUpdateRequired = false };
        public bool IsUpdateRequired { get; set; }
        public string RequiredVersion { get; set; }
        public string Url { get; set; }
    }
}
