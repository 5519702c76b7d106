/*
 * Reads, creates, updates and soft-deletes payment method rows through the injected EF Core
 * context. Both read methods skip rows flagged IsDeleted and build their DTOs inside the database
 * query. Create and update trim the title, reject it when another non-deleted row already uses it,
 * and then save. Methods whose GuidId appears in EntityConstants.PaymentMethods keep their account
 * and type when updated, and the delete method leaves them untouched.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Shared;
using Telvidor.Application.Contract.Services;

namespace Telvidor.Application.Services
{
    public class PaymentMethodService : IPaymentMethodService
    {
        private readonly TelviDorDbContext _dbContext;
        public PaymentMethodService(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<List<GetPaymentMethodDto>> GetcashboxPaymentMethods()
        {
            // Title is passed as both the second and third DTO arguments, and no ordering is
            // applied, so rows come back in whatever order the database returns them.
            return await _dbContext.PaymentMethods
                .Where(t => t.IsDeleted == false).Select(t => new GetPaymentMethodDto(t.Id, t.Title, t.Title, t.GuidId, t.Type,
                t.IsAvailableOnPos)).ToListAsync();
        }

        public Task<List<PaymentMethodDto>> GetPaymentMethods()
        {
            // The boolean after Account.Title is true when the GuidId is in
            // EntityConstants.PaymentMethods. The flag two places later is true only for the
            // single GuidId written literally here.
            return _dbContext.PaymentMethods
                .Where(t => t.IsDeleted == false).OrderBy(t => t.Id).Select(t => new PaymentMethodDto(t.Id, t.Title, t.Title, t.GuidId, t.Type, t.AccountId, t.Account.Title, EntityConstants.PaymentMethods.Contains(t.GuidId), t.IsAvailableOnPos, "6A71A746-DF4D-4AE8-8612-5C4A84E39FDC" == t.GuidId, t.IsFiscal, t.IsFiscalizedExternally)).ToListAsync();
        }

        public async Task<Result> CreatePaymentMethod(PaymentMethodDto paymentMethodDto)
        {
            // Trimming before the uniqueness check means " Cash " and "Cash" are treated as the
            // same title.
            paymentMethodDto.Title = paymentMethodDto.Title.Trim();

            // Soft-deleted rows are ignored, so the title of a deleted method can be reused.
            var anyPaymentWithTheSameTitle = await _dbContext.PaymentMethods.AnyAsync(t => t.Title == paymentMethodDto.Title && t.IsDeleted == false);

            if (anyPaymentWithTheSameTitle)
            {
                return Result.CreateFail(TelviDor.Shared.Constants.TitleUniqueConstraint);
            }

            var paymentMethod = new PaymentMethod()
            {
                AccountId = paymentMethodDto.AccountId,
                GuidId = System.Guid.NewGuid().ToString(),
                Title = paymentMethodDto.Title,
                Type = paymentMethodDto.PaymentType,
                IsAvailableOnPos = paymentMethodDto.IsAvailableOnPos,
                IsFiscal = paymentMethodDto.IsFiscal,
                IsFiscalizedExternally = paymentMethodDto.IsFiscalizedExternally
            };

            _dbContext.PaymentMethods.Add(paymentMethod);

            await _dbContext.SaveChangesAsync();

            return Result.Success;
        }

        public async Task<Result> UpdatePaymentMethod(PaymentMethodDto paymentMethodDto)
        {
            paymentMethodDto.Title = paymentMethodDto.Title.Trim();

            var anyPaymentWithTheSameTitle = await _dbContext.PaymentMethods.AnyAsync(
                t => t.Title == paymentMethodDto.Title && t.IsDeleted == false && t.Id != paymentMethodDto.Id);

            if (anyPaymentWithTheSameTitle)
            {
                return Result.CreateFail(TelviDor.Shared.Constants.TitleUniqueConstraint);
            }

            var paymentMethod = await _dbContext.PaymentMethods.FindAsync(paymentMethodDto.Id);

            // Account and payment type change only for methods outside
            // EntityConstants.PaymentMethods. The fields below are updated for every method.
            if (!EntityConstants.PaymentMethods.Contains(paymentMethod.GuidId))
            {
                paymentMethod.AccountId = paymentMethodDto.AccountId;
                paymentMethod.Type = paymentMethodDto.PaymentType;
            }

            paymentMethod.Title = paymentMethodDto.Title;
            paymentMethod.IsAvailableOnPos = paymentMethodDto.IsAvailableOnPos;
            paymentMethod.IsFiscalizedExternally = paymentMethodDto.IsFiscalizedExternally;
            paymentMethod.IsFiscal = paymentMethodDto.IsFiscal;

            await _dbContext.SaveChangesAsync();

            return Result.Success;
        }

        public async Task DeletePaymentMethod(int id)
        {
            var paymentMethod = await _dbContext.PaymentMethods.FindAsync(id);

            // This is a soft delete that sets IsDeleted, so both read methods stop returning the
            // row. For listed GuidIds the method returns without changing or saving anything.
            if (EntityConstants.PaymentMethods.Contains(paymentMethod.GuidId))
            {
                return;
            }

            paymentMethod.IsDeleted = true;

            await _dbContext.SaveChangesAsync();
        }
    }
}
