/*
 * Declares listing payment methods, creating and updating them with a Result, and deleting one by
 * id with no result. GetcashboxPaymentMethods returns a different DTO type than GetPaymentMethods.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IPaymentMethodService
    {
        Task<List<PaymentMethodDto>> GetPaymentMethods();
        Task<List<GetPaymentMethodDto>> GetcashboxPaymentMethods();
        Task<Result> UpdatePaymentMethod(PaymentMethodDto paymentMethodDto);
        Task<Result> CreatePaymentMethod(PaymentMethodDto paymentMethodDto);
        Task DeletePaymentMethod(int id);
    }
}
