/*
 * Device connection record: a non-nullable title plus optional token, IP address, URL, login and
 * hashed password.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities;

public class RegosDevice : BaseEntity
{
    public string Title { get; set; }

    public string? Token { get; set; }

    public string? IpAddress { get; set; }

    public string? Url { get; set; }

    public string? Login { get; set; }

    public string? HashedPassword { get; set; }
}
