/*
 * Declares create, update, delete and list operations for payment methods. Create and update
 * return Result, while delete returns a bool. The cashbox listing uses a different DTO type from
 * GetAll.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IPaymentMethodApiService
    {
        Task<Result> CreatePaymentMethod(PaymentMethodDto paymentMethodDto);
        Task<Result> UpdatePaymentMethod(PaymentMethodDto paymentMethodDto);
        Task<bool> DeletePaymentMethod(int id);
        Task<IEnumerable<GetPaymentMethodDto>> GetCashboxPaymetMethods();
        Task<IEnumerable<PaymentMethodDto>> GetAll();
    }
}
