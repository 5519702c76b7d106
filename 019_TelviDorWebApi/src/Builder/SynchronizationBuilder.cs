/*
 * Collects a list of SynchronizationChangedModel records. Each record holds serialized JSON, an
 * HTTP method name, a URL looked up in UrlStorage.Storage by entity type, a local timestamp and
 * the caller's line number. AddNew and Delete add one record per entity, and AddDataAsNewArrayJson
 * adds a single record for a whole collection. Every public adder returns the same builder, so
 * calls can be chained. Build hands out the internal list itself, not a copy, so a later Clear
 * also empties the list a caller already holds.
 */
using TelviDor.Domain.Entities;
using TelviDor.Synchronization.Api.Contracts.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;

namespace TelviDor.WebApi.Builder
{
    public class SynchronizationBuilder
    {
        private List<SynchronizationChangedModel> _list;

        public SynchronizationBuilder()
        {
            _list = new List<SynchronizationChangedModel>();
        }

        public List<SynchronizationChangedModel> Build() => _list;

        /// <summary>
        /// The compiler fills lineNumber with the caller's source line, and it is stored as
        /// CreatedOnLineNumber. Unlike AddNew, the whole collection becomes one POST record.
        /// </summary>
        public SynchronizationBuilder AddDataAsNewArrayJson<T>(IEnumerable<T> model, [CallerLineNumber] int lineNumber = 0) where T : SyncBase
        {
            return CreateArray(model, HttpMethod.Post.Method, lineNumber);
        }

        public SynchronizationBuilder AddNew<T>(T model, [CallerLineNumber] int lineNumber = 0) where T : SyncBase
        {
            return CreateInner(model, HttpMethod.Post.Method, lineNumber);
        }

        public SynchronizationBuilder AddNew<T>(IEnumerable<T> model, [CallerLineNumber] int lineNumber = 0) where T : SyncBase
        {
            return CreateInner(model, HttpMethod.Post.Method, lineNumber);
        }

        /// <summary>
        /// Despite the parameter name, this overload takes a single entity, whose Id ends up in the
        /// URL.
        /// </summary>
        public SynchronizationBuilder Delete<T>(T collection, [CallerLineNumber] int lineNumber = 0) where T : SyncBase
        {
            return CreateInner(collection, HttpMethod.Delete.Method, lineNumber);
        }

        public SynchronizationBuilder Delete<T>(IEnumerable<T> collection, [CallerLineNumber] int lineNumber = 0) where T : SyncBase
        {
            return CreateInner(collection, HttpMethod.Delete.Method, lineNumber);
        }


        public void Clear()
        {
            _list.Clear();
        }

        /// <summary>
        /// T must have an entry in UrlStorage.Storage. The key is the static type argument, not the
        /// runtime type of model.
        /// </summary>
        private SynchronizationBuilder CreateInner<T>(T model, string method, int lineNumber) where T : SyncBase
        {
            var url = UrlStorage.Storage[typeof(T)];
            // Only PUT and DELETE target a specific entity. For a base url u and Id 42 the result
            // is u + "42/", while POST keeps u unchanged.
            url = (method == HttpMethod.Put.Method || method == HttpMethod.Delete.Method)
                ? url + string.Format("{0}/", model.Id)
                : url;

            _list.Add(new SynchronizationChangedModel()
            {
                JsonModel = JsonConvert.SerializeObject(model),
                HttpMethod = method,
                Url = url,
                CreatedAt = DateTime.Now,
                CreatedOnLineNumber = lineNumber
            });

            return this;
        }

        /// <summary>
        /// Same record shape as the single-entity overload, but one record is added per element,
        /// all sharing one lineNumber.
        /// </summary>
        private SynchronizationBuilder CreateInner<T>(IEnumerable<T> collection, string method, int lineNumber) where T : SyncBase
        {
            // An empty collection adds nothing and skips the URL lookup, so an unregistered T does
            // not fail here. Count() and the later foreach may enumerate the sequence twice.
            if (collection.Count() == 0)
            {
                return this;
            }

            // The URL is looked up once by the element type T and reused for every item.
            var url = UrlStorage.Storage[typeof(T)];

            foreach (var model in collection)
            {
                var action = (method == HttpMethod.Put.Method || method == HttpMethod.Delete.Method)
                    ? url + string.Format("{0}/", model.Id)
                    : url;

                _list.Add(new SynchronizationChangedModel()
                {
                    JsonModel = JsonConvert.SerializeObject(model),
                    HttpMethod = method,
                    Url = action,
                    CreatedAt = DateTime.Now,
                    CreatedOnLineNumber = lineNumber
                });
            }

            return this;
        }

        /// <summary>
        /// Serializes the whole collection as one JSON array into a single record. No Id is ever
        /// appended to its URL.
        /// </summary>
        private SynchronizationBuilder CreateArray<T>(IEnumerable<T> collection, string method, int lineNumber) where T : SyncBase
        {
            if (collection.Count() == 0)
            {
                return this;
            }

            var url = UrlStorage.Storage[typeof(T)];
            var jsonModel = JsonConvert.SerializeObject(collection);

            _list.Add(new SynchronizationChangedModel()
            {
                JsonModel = jsonModel,
                HttpMethod = method,
                Url = url,
                CreatedAt = DateTime.Now,
                CreatedOnLineNumber = lineNumber
            });
            return this;
        }
    }
}
