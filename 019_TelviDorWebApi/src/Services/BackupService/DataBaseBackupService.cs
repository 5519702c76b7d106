/*
 * Dumps the configured PostgreSQL database to a file by running pg_dump. The constructor splits
 * the "con" connection string on ";" and takes host, port, database and password by position
 * (entries 0, 1, 2 and 4). The string must therefore keep that order and those exact key
 * spellings. BackupDataBase puts pg_dump's folder on PATH, passes the password through PGPASSWORD
 * for the run, and blocks until pg_dump exits.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.Data.Common;
using System.Diagnostics;
using Environment = System.Environment;

namespace TelviDor.WebApi.Services.BackupService
{
    public class DataBaseBackUpService : IDataBaseBackUpService
    {
        private readonly string _password;
        private readonly string _port;
        private readonly string _database;
        private readonly string _host;
        public DataBaseBackUpService(IConfiguration configuration)
        {
            var connectionString = configuration.GetConnectionString("con");
            var splitted = connectionString.Split(";", StringSplitOptions.RemoveEmptyEntries);
            // The host is the first entry, written "Server=..." as in appsettings.json.
            this._host = splitted[0].Replace("Server=", "").Trim();
            // Replace is case-sensitive, so "Port=" would stay in the value. Entry 3 is skipped,
            // and the user is fixed as postgres below.
            this._port = splitted[1].Replace("port=", "").Trim();
            this._database = splitted[2].Replace("Database=", "").Trim();
            this._password = splitted[4].Replace("Pwd=", "").Trim();
        }

        public void BackupDataBase(string postgrePath, string fileName)
        {
            var EDefaultHometIR = "PATH";
            var targetEnvironment = EnvironmentVariableTarget.User;
            // Reads the per-user PATH. That target is supported only on Windows; elsewhere it
            // returns null and the next block is skipped.
            var resultOfPath = Environment.GetEnvironmentVariable(EDefaultHometIR, targetEnvironment);

            // Appends postgrePath to the persisted user PATH, joined with ";", only when no
            // PostgreSQL folder is already listed.
            if (!string.IsNullOrWhiteSpace(resultOfPath) && !resultOfPath.Contains("PostgreSQL"))
            {
                var modifiedPath = $"{resultOfPath};{postgrePath}";
                Environment.SetEnvironmentVariable(EDefaultHometIR, modifiedPath, targetEnvironment);
            }
            // The user-level change does not reach this running process, so the process PATH is
            // extended too, letting Process.Start find pg_dump.
            var processPath = Environment.GetEnvironmentVariable(EDefaultHometIR) ?? "";
            if (!string.IsNullOrEmpty(postgrePath) && !processPath.Contains(postgrePath))
            {
                Environment.SetEnvironmentVariable(EDefaultHometIR, $"{processPath}{System.IO.Path.PathSeparator}{postgrePath}");
            }
            // PGPASSWORD is set for the whole process; pg_dump inherits it, and it is cleared once
            // pg_dump has exited.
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
            // A relative fileName resolves against pg_dump's working directory, which is inherited
            // from this process.
            proc.ArgumentList.Add(fileName);
            var process = new Process();
            process.StartInfo = proc;
            process.Start();
            // Blocks the caller until pg_dump exits; the exit code is not read.
            process.WaitForExit();
            Environment.SetEnvironmentVariable("PGPASSWORD", null);
        }
    }
}
