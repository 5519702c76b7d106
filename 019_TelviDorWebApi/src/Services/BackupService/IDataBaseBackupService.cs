/*
 * Contract for dumping the database to a file, given the PostgreSQL tools folder.
 */
namespace TelviDor.WebApi.Services.BackupService;
public interface IDataBaseBackUpService
{
    void BackupDataBase(string postrePath, string fileName);
}
