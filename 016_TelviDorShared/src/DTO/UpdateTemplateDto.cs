/*
 * Carries template text and its active flag for an update.
 */
using System.ComponentModel.DataAnnotations;

namespace TelviDor.Shared.DTO
{
    public class UpdateTemplateDto 
    { 
        public string Template { get; set; }
        public bool IsActive { get; set; } 
    }
}
