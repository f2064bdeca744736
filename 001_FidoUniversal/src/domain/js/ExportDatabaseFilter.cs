/*
 * Carries the export options: a main-database flag and the password for the export.
 */
using System;


namespace FidoUniversal.domain.js
{
    public class ExportDatabaseFilter
    {
        public Boolean mainDatabase;
        public String exportPassword;
    }
}
