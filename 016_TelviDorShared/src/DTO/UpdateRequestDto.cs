/*
 * Update description with a version, a patch id and a URL.
 */
using System;

namespace TelviDor.Shared.DTO
{
    //Версия клиента
    public class UpdateRequestDto
    {
        public string Version { get; set; }
        public int PatchId { get; set; }
        public string Url { get; set; }
    }
}
