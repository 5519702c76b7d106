/*
 * Resolves the calling terminal from the terminal-id header and records its database id in the
 * per-request terminal context before the rest of the pipeline runs. The header is matched against
 * Terminals.Token. A missing header or no matching token leaves the context untouched, and the
 * request continues either way.
 */
using TelviDor.Infrastructure;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Controllers;
using TelviDor.WebApi.Infrastructure;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Middlewares
{
    public class TerminalMiddleware
    {
        private readonly RequestDelegate _next;

        public TerminalMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task InvokeAsync(HttpContext context
            , ITerminalContext terminalContext
            , TelviDorDbContext dbContext)
        {
            var headerValue = context.Request.Headers["terminal-id"].FirstOrDefault();
            if (!string.IsNullOrEmpty(headerValue))
            {
                var findedToken = await dbContext.Terminals.Where(t => t.Token == headerValue)
                    .Select(t => t.Id).FirstOrDefaultAsync();
                // FirstOrDefaultAsync on an int projection returns 0 when no token matches, so
                // only a positive id counts as found.
                if (findedToken > 0)
                {
                    terminalContext.SetTerminalId(findedToken);
                }
            }

            await _next.Invoke(context);
        }
    }
}
