/*
 * Records pending synchronization changes as rows in the SynchronizationChangedModels table. Each
 * row holds a model serialized to JSON, an HTTP method, a target URL looked up by the model's type
 * in UrlStorage, a timestamp and the caller's source line. The public CreateModelAs methods route
 * single models or collections to CreateInner, which writes nothing unless the stored
 * synchronization setting has FillTable set. CreateTelegramSetting writes a PUT row without that
 * check, and SaveBuilded stores whatever the Builder has produced. Every write saves at once
 * through the injected context.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.WebApi.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;

namespace TelviDor.WebApi.Services
{
    public class SynchronizationModelCreator : ISynchronizationModelCreator
    {
        /// <summary>
        /// Loaded lazily on the first CanFillTable call, then reused for the rest of this
        /// instance's life.
        /// </summary>
        private SynchronizationSetting _synchronizationSetting;
        private readonly IWebHostEnvironment _webHostEnvironment;
        private readonly TelviDorDbContext _dbContext;

        public SynchronizationBuilder Builder { get; }

        public SynchronizationModelCreator(IWebHostEnvironment webHostEnvironment, TelviDorDbContext dbContext)
        {
            _webHostEnvironment = webHostEnvironment;
            _dbContext = dbContext;
            Builder = new SynchronizationBuilder();
        }

        /// <summary>
        /// CallerLineNumber fills lineNumber with the line of the calling code, which is stored
        /// with the row to show where the change was queued.
        /// </summary>
        public async Task CreateModelAsPost<T>(T model, [CallerLineNumber] int lineNumber = 0) where T : SyncBase
        {
            await CreateInner(model, HttpMethod.Post.Method, lineNumber);
        }

        public async Task CreateModelAsPost<T>(System.Collections.Generic.IEnumerable<T> collection, [CallerLineNumber] int lineNumber = 0) where T : SyncBase
        {
            await CreateInner(collection, HttpMethod.Post.Method, lineNumber);
        }

        public async Task CreateModelAsDelete<T>(T model, [CallerLineNumber] int lineNumber = 0) where T : SyncBase
        {
            await CreateInner(model, HttpMethod.Delete.Method, lineNumber);
        }

        public async Task CreateModelAsDelete<T>(System.Collections.Generic.IEnumerable<T> collection, [CallerLineNumber] int lineNumber = 0) where T : SyncBase
        {
            await CreateInner(collection, HttpMethod.Delete.Method, lineNumber);
        }

        /// <summary>
        /// Adds the rows returned by Builder.Build and saves them; the FillTable setting is not
        /// consulted here.
        /// </summary>
        public async Task SaveBuilded()
        {
            _dbContext.SynchronizationChangedModels.AddRange(Builder.Build());
            await _dbContext.SaveChangesAsync();
        }

        private async Task CreateInner<T>(T model, string method, int lineNumber) where T : SyncBase
        {
            var canFillTable = await CanFillTable();

            if (canFillTable == false)
                return;

            // In Development a model with Id 0 throws; in other environments it is recorded with
            // Id 0.
            if (_webHostEnvironment.IsDevelopment() && model.Id == 0)
            {
                throw new ArgumentException("id is null = " + typeof(T).Name);
            }

            var url = UrlStorage.Storage[typeof(T)];
            // PUT and DELETE target a single record, so the id is appended: for a stored URL U and
            // Id 5 the row gets U + "5/", while POST keeps U.
            url = method is "PUT" or "DELETE" ? url + $"{model.Id}/" : url;

            _dbContext.SynchronizationChangedModels.Add(new SynchronizationChangedModel()
            {
                JsonModel = JsonConvert.SerializeObject(model),
                HttpMethod = method,
                Url = url,
                CreatedAt = DateTime.Now,
                CreatedOnLineNumber = lineNumber
            });

            await _dbContext.SaveChangesAsync();
        }

        private async Task CreateInner<T>(System.Collections.Generic.IEnumerable<T> collection, string method, int lineNumber) where T : SyncBase
        {
            var canFillTable = await CanFillTable();

            if (canFillTable == false)
                return;

            // An empty collection returns before any row is added or SaveChanges is called.
            if(collection.Count() == 0)
                return;

            var url = UrlStorage.Storage[typeof(T)];

            // All rows of a collection are added first, then saved together in one
            // SaveChangesAsync call.
            foreach (var item in collection)
            {
                if (_webHostEnvironment.IsDevelopment() && item.Id == 0)
                {
                    throw new ArgumentException("id is null = " + typeof(T).Name);
                }

                var finalUrl = method is "PUT" or "DELETE" ? url + $"{item.Id}/" : url;

                _dbContext.SynchronizationChangedModels.Add(new SynchronizationChangedModel()
                {
                    JsonModel = JsonConvert.SerializeObject(item),
                    HttpMethod = method,
                    Url = finalUrl,
                    CreatedAt = DateTime.Now,
                    CreatedOnLineNumber = lineNumber
                });
            }

            await _dbContext.SaveChangesAsync();
        }

        public async Task CreateTelegramSetting(TelegramSettingSync telegramSetting)
        {
            var url = UrlStorage.Storage[typeof(TelegramSettingSync)];

            // CreatedOnLineNumber is not set here, so it keeps its default.
            _dbContext.SynchronizationChangedModels.Add(new SynchronizationChangedModel()
            {
                JsonModel = JsonConvert.SerializeObject(telegramSetting),
                HttpMethod = HttpMethod.Put.Method,
                Url = url,
                CreatedAt = DateTime.Now,
            });

            await _dbContext.SaveChangesAsync();
        }

        private async Task<bool> CanFillTable()
        {
            if (_synchronizationSetting is null)
            {
                // Takes the first SynchronizationSetting row; while the cached value is still
                // null, this query repeats on every call.
                var synchronizationSetting = await _dbContext.SynchronizationSetting.FirstOrDefaultAsync();
                _synchronizationSetting = synchronizationSetting;
            }

            return _synchronizationSetting.FillTable;
        }
    }
}
