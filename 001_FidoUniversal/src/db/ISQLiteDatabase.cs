/*
 * Supplies SQLite connections for the main database or a named domain, plus file paths for
 * databases and exports.
 */
using SQLite;

namespace FidoUniversal.db {
    public interface ISQLiteDatabase
    {
        SQLiteConnection GetDomainConnection(string domainName);
        SQLiteConnection GetMainConnection();
        string getDBAbsolutePath(string domainName = null);
        string getExportAbsolutePath(string filename);
    }
}
