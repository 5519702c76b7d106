/*
 * Makes one database dump per calendar day into a fixed folder, named after the local date. A
 * timer started in StartAsync calls DoWork every five hours; DoWork skips if today's file exists,
 * and otherwise backs up on the first tick or between 01:00 and 06:59. Before each backup the
 * oldest file is pruned, and the dump itself runs on a separate task in its own DI scope. The
 * constructor creates the folder before any tick can use it.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Infrastructure.Context;
using TelviDor.WebApi.HostedServices;
using TelviDor.WebApi.Services.BackupService;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi
{
    public class BackupHostedService : CustomHostedService
    {
        /// <summary>
        /// Shared by HasFile, DeleteLastFiles and GetCurrentFileName, so all three see the same set
        /// of files.
        /// </summary>
        private static string _mainDirectory = Path.Combine(@"C:\", "Telvidor_backups");
       
        /// <summary>
        /// Lets the first tick after startup back up outside the night window, unless today's file
        /// already exists.
        /// </summary>
        private bool _firstTime;
        private Timer _timer;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly ILogger<BackupHostedService> _logger;

        public bool CanBackup { get; } = true;

        public BackupHostedService(IServiceScopeFactory serviceScopeFactory, IConfiguration configuration, ILogger<BackupHostedService> logger)
        {
            _firstTime = true;
            CreateDirectory();
            _serviceScopeFactory = serviceScopeFactory;
            _logger = logger;
            // When a "Backup" section exists, its value must be "true" or "false"
            // (case-insensitive), or bool.Parse throws and construction fails.
            var config = configuration.GetSection("Backup");
            if (config.Exists())
            {
                CanBackup = bool.Parse(config.Value);
            }
        }

        public override Task StartAsync(CancellationToken cancellationToken)
        {
            if (CanBackup)
            {
                // TimeSpan.Zero fires the first tick immediately. If CanBackup is false, no timer
                // exists and nothing is backed up.
                _timer = new Timer(DoWork, null, TimeSpan.Zero,
                    TimeSpan.FromHours(5));
            }

            return Task.CompletedTask;
        }

        private void DoWork(object state)
        {
            var now = DateTime.Now;
            if (HasFile(now))
            {
                return;
            }

            // Hours 1 through 6 cover 01:00 to 06:59 local time.
            if ((now.Hour >= 1 && now.Hour <= 6) || _firstTime)
            {
                _firstTime = false;
                DeleteLastFiles();
                BackupInner();
            }
        }

        private void BackupInner()
        {
            // Fire-and-forget, so DoWork returns at once. Errors are only logged and never reach
            // the timer.
            Task.Run(async () =>
            {
                try
                {
                    var path = string.Empty;
                    using (var scope = _serviceScopeFactory.CreateScope())
                    {
                        using (var dbContext = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>())
                        {
                            using (var command = dbContext.Database.GetDbConnection().CreateCommand())
                            {
                                // PostgreSQL's SHOW command returns the server's data directory as
                                // a single text row. If no row comes back, path stays empty.
                                command.CommandText = "show data_directory;";
                                await dbContext.Database.OpenConnectionAsync();
                                using (var result = await command.ExecuteReaderAsync())
                                {
                                    var hasNext = await result.ReadAsync();
                                    if (hasNext)
                                    {
                                        path = result.GetString(0);
                                        _logger.LogInformation("Path to sql = {0}", path);
                                    }
                                }
                            }
                        }
                        var dataBaseBackService = scope.ServiceProvider.GetRequiredService<IDataBaseBackUpService>();
                        // Every "data" in the path becomes "bin", for example C:\pg\data becomes
                        // C:\pg\bin.
                        dataBaseBackService.BackupDataBase(path.Replace("data","bin"), GetCurrentFileName());
                    }
                }
                catch (Exception exception)
                {
                    _logger.LogError("Backup error {0}", exception.ToString());
                }

            });
        }

        private bool HasFile(DateTime dateTime)
        {
            // Uses the same dd_MM_yyyy.sql name as GetCurrentFileName, so a finished backup blocks
            // further runs that day.
            var fileName = $"{dateTime.ToString("dd_MM_yyyy")}.sql";
            var res = Path.Combine(_mainDirectory, fileName);
            return File.Exists(res);
        }

        private void CreateDirectory()
        {
            if (!Directory.Exists(_mainDirectory))
            {
                Directory.CreateDirectory(_mainDirectory);
            }
        }

        private void DeleteLastFiles()
        {
            DirectoryInfo dir = new DirectoryInfo(_mainDirectory);
            var files = dir.GetFiles();
            // With five or more files, one is removed per backup. Five files become four, and the
            // new dump brings the count back to five.
            if (files.Length < 5)
            {
                return;
            }
            var fileToDelete = files.OrderBy(x => x.CreationTime).FirstOrDefault();
            File.Delete(fileToDelete.FullName);
        }

        private string GetCurrentFileName()
        {
            var fileName = $"{DateTime.Now.ToString("dd_MM_yyyy")}.sql";
            return Path.Combine(_mainDirectory, fileName);
        }

    }
}
