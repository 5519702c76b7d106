/*
 * Joins Login and Password as "login:password" and Base64-encodes its UTF-8 bytes, so "a" and "b"
 * give "YTpi".
 */
using System;
using System.Text;

namespace TelviDor.VCR.Models
{
    public class AuthRequest
    {
        public string Login { get; set; }
        
        public string Password { get; set; }

        public string ToBase64()
        {
            var toCode = Login + ':' + Password;
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(toCode));
        }
    }
}
