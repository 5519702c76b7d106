/*
 * Mirrors the worker list returned by the synchronization API into the local database.
 * SynchronizeRemoteWorkers matches each remote record to a stored worker, or creates one, then
 * replaces its photo and permissions. HandleWorkerPhoto swaps the image files through the image
 * service, and one SaveChangesAsync at the end commits the whole batch.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Websocket;
using TelviDor.Synchronization.Api.Contracts;
using Telvidor.Application.Common.Services;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Mapper;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Services.Synchronization
{
    public class RemoteWorkerSynchronizationService : IRemoteWorkerSynchronizationService
    {
        private readonly ISynchronizationApiClient _synchronizationWorkerApiService;
        private readonly IWorkerImageService _imageService;
        private readonly TelviDorDbContext _dbContext;

        public RemoteWorkerSynchronizationService(ISynchronizationApiClient synchronizationWorkerApiService, IWorkerImageService imageService, TelviDorDbContext dbContext)
        {
            _synchronizationWorkerApiService = synchronizationWorkerApiService;
            _imageService = imageService;
            _dbContext = dbContext;
        }

        public async Task SynchronizeRemoteWorkers()
        {
            var websocketWorkers = await _synchronizationWorkerApiService.LoadSynchronizationWorkers();
            if (websocketWorkers == null)
            {
                return;
            }

            // All workers are loaded once with their permissions, so each lookup below is an
            // in-memory search over tracked entities; stored workers missing from the remote list
            // are left untouched.
            var workers = await _dbContext.Workers.Include(t => t.Permissions).ToListAsync();

            foreach (var websocketWorker in websocketWorkers)
            {
                // The remote Id is matched against ArticulId, not the local key; a new worker gets
                // an empty permission list so the removal and additions below work on it too.
                var worker = workers.Find(x => x.ArticulId == websocketWorker.Id) ?? new Worker
                { Permissions = new List<WorkerPermission>() };

                WebsocketMapper.Set(websocketWorker, worker);

                (string path, string hash) = await HandleWorkerPhoto(worker, websocketWorker.Image);
                (worker.ImagePath, worker.ImageHash) = (path, hash);

                // Permissions are replaced, not merged: stored rows are marked deleted and every
                // remote name is added as a new row.
                _dbContext.WorkerPermissions.RemoveRange(worker.Permissions);

                foreach (var permission in websocketWorker.Permissions)
                {
                    worker.Permissions.Add(new WorkerPermission { Name = permission });
                }

                // Id 0 marks a worker never saved; existing ones are already tracked and need no
                // Add.
                if (worker.Id == 0)
                {
                    _dbContext.Workers.Add(worker);
                }
            }

            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Deletes any current image and clears its path and hash, then downloads from the URL if
        /// one is given; a blank URL yields (null, null), so the worker ends with no photo. The
        /// image is fetched again on every sync.
        /// </summary>
        private async Task<(string returnedPath, string returnedHash)> HandleWorkerPhoto(Worker worker, string imageUrl)
        {
            if(worker != null && !string.IsNullOrWhiteSpace(worker.ImagePath))
            {
                _imageService.DeleteImages(new[] { worker.ImagePath });
                worker.ImagePath = null;
                worker.ImageHash = null;
            }
            if (!string.IsNullOrWhiteSpace(imageUrl))
            {
                return await _imageService.SaveImageFromUrl(imageUrl);
            }

            return (null, null);
        }
    }
}
