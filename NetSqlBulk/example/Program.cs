/*
 * Maps positional command-line arguments onto bulk insert options and runs one copy from the file
 * into the table. The outcome becomes an exit code: 0 after a copy, or 1 with the message after
 * any exception.
 */
using System;
using NetSqlBulk;

namespace NetSqlBulkExample
{
    /// <summary>
    /// Plays the calling program: HOST DATABASE LOGIN PASSWORD TABLE FILE FIELD_COUNT
    /// [TERMINATOR [KEEP_IDENTITY [BATCH_SIZE]]].
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            NetSqlBulkInsertOptions options = new NetSqlBulkInsertOptions();
            options.HostName = args[0];
            options.DatabaseName = args[1];
            options.DBUserName = args[2];
            options.DBUserPassword = args[3];
            options.DestinationTableName = args[4];
            options.FilePath = args[5];
            options.FieldCount = int.Parse(args[6]);
            // The trailing arguments are optional but positional, so a batch size needs a
            // terminator and a keep-identity flag before it; options left unset keep their
            // defaults.
            if (args.Length > 7)
                options.FieldTerminator = args[7];
            if (args.Length > 8)
                options.KeepIdentity = bool.Parse(args[8]);
            if (args.Length > 9)
                options.BatchSize = int.Parse(args[9]);
            try
            {
                new NetSqlBulkInsert().BulkInsertFromFile(options);
                Console.WriteLine("Copied " + options.FilePath + " into " + options.DestinationTableName + ".");
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                return 1;
            }
        }
    }
}
