/*
 * Razor page that clears the local database once a remote server approves it. A POST validates the
 * bound credentials and sends them as Basic authentication, with the server's unique key, through
 * the UpdaterServer client. Only on a success status does it set TempData["Success"] to 1 and
 * truncate a fixed set of tables in one raw SQL batch.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Services;
using TelviDor.WebApi.Pages.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Npgsql;

namespace TelviDor.WebApi.Pages
{
    public class DatabaseOperationModel : PageModel
    {
        private readonly HttpClient _client;
        private readonly TelviDorDbContext _dbContext;
        private readonly IRegEditValueProvider _regEditValueProvider;

        [BindProperty]
        public AuthorizationModel AuthorizationModel { get; set; }
        private StringBuilder _truncateBuilder = new StringBuilder();

        public DatabaseOperationModel(TelviDorDbContext telviDorDbContext, IHttpClientFactory httpClientFactory, IRegEditValueProvider regEditValueProvider)
        {
            _client = httpClientFactory.CreateClient("UpdaterServer");
            _dbContext = telviDorDbContext;
            _regEditValueProvider = regEditValueProvider;
            AuthorizationModel = new AuthorizationModel();
        }

        public void OnGet()
        {
        }

        public async Task<IActionResult> OnPostAsync(AuthorizationModel authorizationModel)
        {
            if (!ModelState.IsValid)
            {
                return Page();
            }
            
            // Defaults to 0, so a rejected or failed request still shows as unsuccessful on the
            // returned page.
            TempData["Success"] = 0;

            var operationStatus = await MakeRequest(authorizationModel);
            if (operationStatus)
            {
                TempData["Success"] = 1;
                
                TruncateTables();
            }

            return Page();
        }

        private async Task<bool> MakeRequest(AuthorizationModel authorizationModel)
        {
            var uniqueServerKey = _regEditValueProvider.GetUniqueServerKeyValue();

            // This is a relative path, so the named client must carry a base address for PostAsync
            // to accept it.
            var apiUrl = $"organization/create-clear-database-action-log/";

            // Basic authentication joins the user name and password with a colon and UTF-8 encodes
            // them; they are Base64 encoded when the header is set below.
            var authenticationBytes = Encoding.UTF8.GetBytes($"{authorizationModel.UserName}:{authorizationModel.Password}");
            
            var content = new
            {
                data = uniqueServerKey
            };
            
            var stringContent = JsonConvert.SerializeObject(content);
            
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(authenticationBytes));

            var response = await _client.PostAsync(apiUrl, new StringContent(stringContent, Encoding.UTF8, "application/json"));

            // Any non-2xx status, for example 401 for wrong credentials, returns false and leaves
            // the database untouched.
            return response.IsSuccessStatusCode;
        }
        
        private void TruncateTables()
        {
            // All statements are collected first and sent as one command, and CASCADE makes
            // PostgreSQL also truncate tables that hold foreign keys to these ones.
            BuildTruncateTable("Customers");
            BuildTruncateTable("Incomes");
            BuildTruncateTable("Ingredients");
            BuildTruncateTable("InventoryWriteoffs");
            BuildTruncateTable("Orders");
            BuildTruncateTable("ProductCategories");
            BuildTruncateTable("Providers");
            BuildTruncateTable("SynchronizationChangedModels");
            BuildTruncateTable("WorkerShifts");
            BuildTruncateTable("Shifts");
            BuildTruncateTable("Workers");

            _dbContext.Database.ExecuteSqlRaw(_truncateBuilder.ToString());
        }

        private void BuildTruncateTable(string tableName)
        {
            // Quotes the name so PostgreSQL keeps its mixed case; for example, Orders becomes
            // TRUNCATE TABLE public."Orders" CASCADE;.
            _truncateBuilder.Append("TRUNCATE TABLE public.\"" + tableName + "\" CASCADE;");
        }
    }
}
