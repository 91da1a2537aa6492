// Stand-in for the ERP's database installation (see README): creates the ERP database as a SQLite file
// with the ERP's tables and seed data (stubs/ErpHost/erp-schema.sql) and the tables CALVAREN ships
// (002_CALVAREN/sql/*.sql), as the ERP and the product's installer would.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;

namespace ErpStandIn
{
    public static class ErpDatabase
    {
        /// <summary>The setting (environment variable or app setting) that names the database file.</summary>
        public const string Setting = "ERP_DATABASE";

        /// <summary>Creates a new database file at path; refuses an existing file.</summary>
        public static void Create(string path)
        {
            if (File.Exists(path))
                throw new IOException("The ERP database already exists: " + path);
            SqliteConnection.CreateFile(path);
            using var connection = new SqliteConnection("Data Source=" + path + ";Version=3");
            connection.Open();
            // Write-ahead logging lets a nested connection read while another connection writes.
            using (var wal = connection.CreateCommand())
            {
                wal.CommandText = "PRAGMA journal_mode = WAL";
                wal.ExecuteNonQuery();
            }
            var assembly = typeof(ErpDatabase).Assembly;
            // The ERP's own schema first, then the product's tables in name order.
            var scripts = assembly.GetManifestResourceNames()
                .Where(n => n.StartsWith("Sql.", StringComparison.Ordinal))
                .OrderBy(n => n == "Sql.erp-schema.sql" ? 0 : 1).ThenBy(n => n, StringComparer.Ordinal);
            using var transaction = connection.BeginTransaction();
            foreach (var name in scripts)
            {
                using var reader = new StreamReader(assembly.GetManifestResourceStream(name));
                using var command = connection.CreateCommand();
                command.Transaction = transaction;
                command.CommandText = reader.ReadToEnd();
                command.ExecuteNonQuery();
            }
            transaction.Commit();
        }
    }
}
