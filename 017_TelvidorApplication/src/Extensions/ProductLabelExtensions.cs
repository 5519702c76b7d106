/*
 * Checks whether any of the given labels is already attached to an item of an order that is not
 * canceled. It fails with Constants.LabelsExist if so, and succeeds otherwise.
 */
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;
using Npgsql;
using NpgsqlTypes;

namespace Telvidor.Application.Extensions
{
    public static class ProductLabelExtensions
    {
        public static async Task<Result> CurrentLabelsAlreadUsed(this TelviDorDbContext dbContext, string[] labels)
        {
            // The labels go in as a typed text[] parameter, so the && array-overlap operator
            // compares text arrays.
            var param = new NpgsqlParameter<string[]>("labels", labels)
                {NpgsqlDbType = NpgsqlDbType.Array | NpgsqlDbType.Text};

            // Items with null or empty label arrays are excluded, and AnyAsync turns the query
            // into an existence test. For example, labels {"A"} against an item holding {"A","B"}
            // in a live order gives a failure.
            var labelsExist =
               await dbContext.OrderItems.FromSqlRaw(@"
                    SELECT oi.*
                    FROM ""OrderItems"" oi
                    JOIN ""Orders"" o ON o.""Id"" = oi.""OrderId""
                    WHERE o.""IsCanceled"" = FALSE
                    AND oi.""Labels"" IS NOT NULL
                    AND array_length(oi.""Labels"", 1) > 0
                    AND oi.""Labels"" && @labels
         
                ", param).AnyAsync();
            return labelsExist ? Result.CreateFail(Constants.LabelsExist) : Result.Success;
        }
    }
}
