using Microsoft.Extensions.Configuration;
using Npgsql;
using System;
using System.Data.Common;
using System.Diagnostics;
using Environment = System.Environment;

namespace TelviDor.WebApi.Services.BackupService
{
    /// <summary>
    /// Dumps the database named in the "con" connection string with pg_dump, handing over the
    /// password through the PGPASSWORD environment variable.
    /// </summary>
    public class DataBaseBackUpService : IDataBaseBackUpService
    {
        private readonly string _password;
        private readonly string _port;
        private readonly string _database;
        private readonly string _host;
        public DataBaseBackUpService(IConfiguration configuration)
        {
            // Parts are read by key, in any order and under any of Npgsql's names (Server/Host,
            // Pwd/Password); host and port are passed on, so pg_dump connects over
            // TCP as the program does rather than through the local socket.
            var connectionString = new NpgsqlConnectionStringBuilder(configuration.GetConnectionString("con"));
            this._host = connectionString.Host;
            this._port = connectionString.Port.ToString();
            this._database = connectionString.Database;
            this._password = connectionString.Password;
        }

        public void BackupDataBase(string postgrePath, string fileName)
        {
            var EDefaultHometIR = "PATH";
            var targetEnvironment = EnvironmentVariableTarget.User;
            var resultOfPath = Environment.GetEnvironmentVariable(EDefaultHometIR, targetEnvironment);

            // The user PATH is extended only when it is non-empty and does not yet mention
            // PostgreSQL, so repeated backups don't keep appending postgrePath.
            if (!string.IsNullOrWhiteSpace(resultOfPath) && !resultOfPath.Contains("PostgreSQL"))
            {
                var modifiedPath = $"{resultOfPath};{postgrePath}";
                Environment.SetEnvironmentVariable(EDefaultHometIR, modifiedPath, targetEnvironment);
            }
            Environment.SetEnvironmentVariable("PGPASSWORD", _password);
            ProcessStartInfo proc = new ProcessStartInfo("pg_dump");
            proc.ArgumentList.Add("-U");
            proc.ArgumentList.Add("postgres");
            proc.ArgumentList.Add("-h");
            proc.ArgumentList.Add(this._host);
            proc.ArgumentList.Add("-p");
            proc.ArgumentList.Add(this._port);
            proc.ArgumentList.Add(this._database);
            proc.ArgumentList.Add("-f");
            proc.ArgumentList.Add(fileName);
            var process = new Process();
            process.StartInfo = proc;
            process.Start();
            // Blocks until pg_dump exits, so PGPASSWORD is cleared only after the dump is done.
            process.WaitForExit();
            Environment.SetEnvironmentVariable("PGPASSWORD", null);
        }
    }
}
