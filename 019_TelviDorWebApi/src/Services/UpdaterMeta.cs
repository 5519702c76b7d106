/*
 * Plain data holders: UpdaterInfo carries a downloaded updater's version and client URL, and
 * UpdaterMeta pairs a version with a file URL.
 */
namespace TelviDor.WebApi.Services
{
    public class UpdaterInfo
    {
        public string Version { get; set; }
        public string UrlForClient { get; set; }
    }

    public class UpdaterMeta
    {
        public string Version { get; set; }
        public string FileUrl { get; set; }
    }
}
