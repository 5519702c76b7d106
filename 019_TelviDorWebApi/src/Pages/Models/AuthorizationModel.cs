/*
 * Required credentials for the database page, with Password marked as a password data type.
 */
using System.ComponentModel.DataAnnotations;

namespace TelviDor.WebApi.Pages.Models
{
    public class AuthorizationModel
    {
        [Required]
        public string UserName { get; set; }
        
        [Required]
        [DataType(DataType.Password)]
        public string Password { get; set; }
    }
}
