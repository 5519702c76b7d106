/*
 * Describes a server patch by version, archive path, client URL and SHA-256 hash, and what a
 * client reports after loading one.
 */
namespace TelviDor.Shared.DTO
{
    public class ServerPatchInfo
    {
        public int PatchId { get; set; }
        public string Version { get; set; }
        public string ZipPath { get; set; }
        public string UrlForClient { get; set; }
        public string Sha256 { get; set; }
    }

    public class ClientPatchLoadedInfo
    {
        public string Version { get; set; }
        public string Url { get; set; }
        public int PatchId { get; set; }
        public string Sha256 { get; set; }
    }
}
