/*
 * Carries a batch of message ids, typed long like KDSOutboxMessageDto.Id.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO;

public class AckKDSMessagesDto
{
    public IEnumerable<long> MessageIds { get; set; }
}
