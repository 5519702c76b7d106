/*
 * Plain settable provider description, embedded in SynchronizationIncome next to its separate
 * ProviderId. Balance is a decimal with no range check.
 */
namespace Telvidor.Application.Contract.Models
{
    public class ProviderRequest
    {
        public int Id
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }
        public string PhoneNumber
        {
            get;
            set;
        }
        public decimal Balance
        {
            get;
            set;
        }

        public string OrganizationName
        {
            get;
            set;
        }
    }
}
