/*
 * Copies a delimited text file into a SQL Server table. BulkInsertFromFile opens a
 * MyFileDataReader on the file and builds a connection string from the options. It then streams
 * the reader's rows through SqlBulkCopy, using the table name, batch size and timeout from the
 * options. NetSqlBulkInsertOptions carries these settings and, like the inserter, is visible to
 * COM under a fixed GUID.
 */
using System;
using System.Data.SqlClient;

namespace NetSqlBulk
{
    [System.Runtime.InteropServices.ComVisible(true),System.Runtime.InteropServices.GuidAttribute("373806A0-C99A-4362-8B60-4B8A3DDF1A21")]
    public class NetSqlBulkInsert
    {
        public void BulkInsertFromFile(NetSqlBulkInsertOptions Options)
        {
            SqlBulkCopy bulkCopy;


            using (MyFileDataReader reader= new MyFileDataReader(Options.FilePath, Options.FieldTerminator, Options.FieldCount))
            {

                if (!Options.KeepIdentity)
                {
                    // With a connection string, SqlBulkCopy opens and closes its own connection.
                    bulkCopy = new SqlBulkCopy(BuildConnectionString(Options));
                }
                else
                {
                    // KeepIdentity writes the file's identity values instead of letting the server
                    // assign new ones.
                    bulkCopy = new SqlBulkCopy(BuildConnectionString(Options),SqlBulkCopyOptions.KeepIdentity);
                }

                bulkCopy.DestinationTableName = Options.DestinationTableName;
                bulkCopy.BatchSize = Options.BatchSize;
                bulkCopy.BulkCopyTimeout = Options.BulkCopyTimeout;

                try
                {
                    // No column mappings are set, so the reader's fields map to table columns by
                    // ordinal.
                    bulkCopy.WriteToServer(reader);
                }
                catch (System.Exception ex)
                {
                    // The copier is closed before the exception is rethrown, and the using block
                    // still disposes the reader.
                    bulkCopy.Close();
                    throw ex;
                }

                bulkCopy.Close();

            }


        }

        private static string BuildConnectionString(NetSqlBulkInsertOptions Options)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            // Only a user ID and password are set and integrated security stays off, so the login
            // uses SQL Server authentication.
            builder.DataSource = Options.HostName ?? string.Empty;
            builder.InitialCatalog = Options.DatabaseName ?? string.Empty;
            builder.UserID = Options.DBUserName ?? string.Empty;
            builder.Password = Options.DBUserPassword ?? string.Empty;
            return builder.ConnectionString;
        }

    }



    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("DB3230C2-85E0-449E-9210-649CCB8D3F60")]
    public class NetSqlBulkInsertOptions
    {
        public string HostName;
        public string DatabaseName;
        public string DBUserName;
        public string DBUserPassword;
        public string DestinationTableName;
        public int BatchSize;
        public int BulkCopyTimeout;
        public string FilePath;
        public string FieldTerminator;
        public int FieldCount;
        public bool KeepIdentity;

        public NetSqlBulkInsertOptions()
        {
            // Defaults are 100000 rows per batch, a 30-second timeout and a tab terminator.
            // FieldCount starts at 0 and the reader reports it unchanged, so callers set it to the
            // column count.
            BatchSize = 100000;
            BulkCopyTimeout = 30;
            FieldTerminator = "\t";
            FieldCount = 0;
            KeepIdentity = false;
        }
    }

}
