/*
 * Carries a patch id, version, an id string and the update stage reached.
 */
using TelviDor.Domain.Entities;
using System;

namespace TelviDor.Shared.DTO
{
    public class TerminalUpdateStageRequest
    {
        public int PatchId { get; set; }
        public string EvnovikId { get; set; }
        public string Version { get; set; }
        public TerminalUpdateStage Stage { get; set; }
    }
}
