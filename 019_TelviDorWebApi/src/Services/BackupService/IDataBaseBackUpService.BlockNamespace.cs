/*
 * Contract for backing up the database, given a PostgreSQL path and a file name.
 */
namespace TelviDor.WebApi.Services.BackupService
{
    public interface IDataBaseBackUpService
    {
        void BackupDataBase(string postgrePath, string fileName);
    }
}
