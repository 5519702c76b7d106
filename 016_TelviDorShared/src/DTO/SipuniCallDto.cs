/*
 * Carries a call's idempotency GUID, operator id and phone number.
 */
using System;

namespace TelviDor.Shared.DTO
{
    public class SipuniCallDto
    {
        public Guid IdempotencyId { get; set; }
        public string OperatorId { get; set; }
        public string PhoneNumber { get; set; }
    }
}
