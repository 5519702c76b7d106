/*
 * Device record with a title, token, IP address and URL, a login with a hashed password, a
 * merchant id, and a flag to identify by token alone.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class VCRDevice : BaseEntity
    {
        public string Title { get; set; }
        public string Token { get; set; }
        public string IpAddress { get; set; }
        public string Url { get; set; }
        public string Login { get; set; }
        public string HashedPassword { get; set; }
        public bool IdentifyOnlyByToken { get; set; }
        public string MerchantId { get; set; }
    }
}
