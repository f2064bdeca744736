/*
 * Builds paths to SQLite database files in the app's personal folder and opens sqlite-net
 * connections to them: one main file, plus one file per domain name. getDBAbsolutePath finds the
 * main or a domain database, then tries to copy it to a fixed export file in a "Fido/" folder
 * under the app's external files directory. It returns the copy's path, or the original path if
 * any step fails. getExportAbsolutePath prepares a caller-named path in that same folder and
 * returns null on failure.
 */
using System;
using System.IO;


namespace FidoUniversal.Droid.db
{
    public class SQLiteDatabase_Android : FidoUniversal.db.ISQLiteDatabase
    {
        private const string MAIN_SQLITE_FILENAME = "FidoDB.db3";

        private const string DOMAIN_SQLITE_FILENAME_PATTERN = "FidoDB_{0}.db3";

        private string getDocumentBasePath()
        {
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        }

        public SQLite.SQLiteConnection GetMainConnection()
        {
            // The true flag is sqlite-net's storeDateTimeAsTicks option.
            var conn = new SQLite.SQLiteConnection(System.IO.Path.Combine(getDocumentBasePath(), MAIN_SQLITE_FILENAME), true);
            Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments);

            return conn;
        }

        public SQLite.SQLiteConnection GetDomainConnection(string domainName)
        {
            string basePath = getDocumentBasePath();
            // For example, domain "sales" gives FidoDB_sales.db3.
            string fileName = string.Format(DOMAIN_SQLITE_FILENAME_PATTERN, domainName);
            return new SQLite.SQLiteConnection(System.IO.Path.Combine(basePath, fileName), true);
        }


        public string getDBAbsolutePath(string domainName = null)
        {
            var documentBase = getDocumentBasePath();
            String absolutePath = null;

            // Only null selects the main file; any other value, even an empty string, goes through
            // the domain pattern.
            if (domainName == null)
            {
                absolutePath = Path.Combine(documentBase, MAIN_SQLITE_FILENAME);
            }
            else
            {
                string fileName = string.Format(DOMAIN_SQLITE_FILENAME_PATTERN, domainName);
                absolutePath = Path.Combine(documentBase, fileName);
            }

            try
            {
                var directory = Android.App.Application.Context.GetExternalFilesDir("Fido/");
                directory.Mkdirs();
                var file = new Java.IO.File(directory, "FidoDB_Export.db3");

                bool canWrite = true;
                // An existing export is deleted first because File.Copy without overwrite throws
                // if the target exists; if the delete fails, no copy is made.
                if(file.Exists())
                {
                    canWrite = file.Delete();
                }

                if(canWrite)
                {
                    var fileAbsolutePath = file.AbsolutePath;
                    System.IO.File.Copy(absolutePath, fileAbsolutePath);
                    absolutePath = fileAbsolutePath;
                }
            }
            catch(Exception)
            {
                // Ignored, use default directory.
            }

            // This is the export copy's path only when the copy succeeded, otherwise the private
            // database path.
            return absolutePath;
        }

        public string getExportAbsolutePath(string filename)
        {
            string absolutePath = null;

            try
            {
                var directory = Android.App.Application.Context.GetExternalFilesDir("Fido/");
                directory.Mkdirs();
                var file = new Java.IO.File(directory, filename);

                bool canWrite = true;
                // The same delete-first rule applies here; only a path is returned, and no file is
                // created for the caller.
                if (file.Exists())
                {
                    canWrite = file.Delete();
                }

                if (canWrite)
                {
                    absolutePath = file.AbsolutePath;
                }
            }
            catch (Exception)
            {
            }

            return absolutePath;
        }
    }
}
