using TelviDor.Domain.Entities.Common;
using System;
using System.Text;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Access to the SMS gateway and the sending limits. The gateway password is kept encoded in
    /// PasswordHash and decoded when a message is sent.
    /// </summary>
    public class SmsConfig : BaseEntity
    {
        public string BaseUrl { get; set; }
        public string Login { get; set; }
        public string PasswordHash { get; set; }
        public string Originator { get; set; }
        public bool IsActive { get; set; }
        public int MaxSmsPerPhonePerHour { get; set; }
        public int MaxSmsPerDay { get; set; }

        public static string EncodePassword(string password) =>
            string.IsNullOrEmpty(password) ? password : Convert.ToBase64String(Encoding.UTF8.GetBytes(password));

        public static string DecodePassword(string passwordHash) =>
            string.IsNullOrEmpty(passwordHash) ? passwordHash : Encoding.UTF8.GetString(Convert.FromBase64String(passwordHash));
    }
}
