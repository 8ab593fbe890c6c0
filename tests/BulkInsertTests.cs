using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using NetSqlBulk;
using SqlServerStub;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Bulk copies through the SQL Server stand-in, started in-process on a temp data folder with
    /// the database Shop.
    /// </summary>
    public class BulkInsertTests
    {
        /// <summary>
        /// DataFolder must stay above Port: static fields initialise in order, and Start needs the
        /// folder.
        /// </summary>
        private static readonly string DataFolder = Directory.CreateTempSubdirectory().FullName;
        private static readonly int Port = Server.Start(0, DataFolder, "loader", "secret");

        /// <summary>Makes the table with one row of id 7 and the source file.</summary>
        private static NetSqlBulkInsertOptions Options(string table, string lines)
        {
            Directory.CreateDirectory(Path.Combine(DataFolder, "Shop"));
            File.WriteAllText(Path.Combine(DataFolder, "Shop", table + ".tsv"), "Id int identity\tName nvarchar(20)\tAge int\n7\tOld\t50\n");
            NetSqlBulkInsertOptions options = new NetSqlBulkInsertOptions();
            options.HostName = "127.0.0.1," + Port;
            options.DatabaseName = "Shop";
            options.DBUserName = "loader";
            options.DBUserPassword = "secret";
            options.DestinationTableName = table;
            options.FilePath = Path.Combine(DataFolder, table + ".txt");
            options.FieldCount = 3;
            File.WriteAllText(options.FilePath, lines);
            return options;
        }

        private static string[] Rows(string table)
        {
            return File.ReadAllLines(Path.Combine(DataFolder, "Shop", table + ".tsv")).Skip(1).ToArray();
        }

        [Fact]
        public void DefaultOptionsCopyATabSeparatedFileWithIdsFromTheServer()
        {
            new NetSqlBulkInsert().BulkInsertFromFile(Options("People", "1\tAda\t36\n2\tBob\t\n"));
            // The file's ids 1 and 2 are not kept: the server numbers the rows 8 and 9, after the
            // existing 7, and Bob's empty Age arrives as NULL.
            Assert.Equal(new[] { "7\tOld\t50", "8\tAda\t36", "9\tBob\tNULL" }, Rows("People"));
        }

        [Fact]
        public void KeepIdentityKeepsTheFileIdsInBatchesSmallerThanTheFile()
        {
            NetSqlBulkInsertOptions options = Options("Kept", "10\tAda\t36\n20\tBob\t41\n30\tCy\t\n");
            options.KeepIdentity = true;
            // Three rows with a batch size of 2 take two batches, and with KeepIdentity the ids
            // 10, 20 and 30 from the file survive.
            options.BatchSize = 2;
            new NetSqlBulkInsert().BulkInsertFromFile(options);
            Assert.Equal(new[] { "7\tOld\t50", "10\tAda\t36", "20\tBob\t41", "30\tCy\tNULL" }, Rows("Kept"));
        }

        [Fact]
        public void ErrorsReachTheCallerAndTheFileIsClosed()
        {
            NetSqlBulkInsertOptions options = Options("Refused", "1\tAda\t36\n");
            options.DBUserPassword = "wrong";
            SqlException login = Assert.Throws<SqlException>(() => new NetSqlBulkInsert().BulkInsertFromFile(options));
            Assert.Equal(18456, login.Number);

            options = Options("Present", "1\tAda\t36\n");
            options.DestinationTableName = "Missing";
            InvalidOperationException table = Assert.Throws<InvalidOperationException>(() => new NetSqlBulkInsert().BulkInsertFromFile(options));
            // A missing table comes back as an InvalidOperationException wrapping the server's
            // error 208, not as a bare SqlException.
            Assert.Equal(208, Assert.IsType<SqlException>(table.InnerException).Number);
            // Opening the source with FileShare.None fails while any handle is still open, so this
            // checks that the failed copy released the file.
            using (File.Open(options.FilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
            }
        }

        [Fact]
        public void ReaderSplitsOnTheWholeTerminatorWithoutTheByteOrderMark()
        {
            string file = Path.Combine(DataFolder, "marked.txt");
            File.WriteAllText(file, "a||b|c||\n", new UTF8Encoding(true));
            using (MyFileDataReader reader = new MyFileDataReader(file, "||", 3))
            {
                Assert.True(reader.Read());
                // The whole || splits, a single | stays inside b|c, the empty last field reads as
                // null, and the byte order mark does not reach a.
                Assert.Equal(new object[] { "a", "b|c", null }, new[] { reader.GetValue(0), reader.GetValue(1), reader.GetValue(2) });
                Assert.False(reader.Read());
            }
        }

        [Fact]
        public void ReaderThrowsPastTheEndOfAShortLineAndGivesItsStrings()
        {
            string file = Path.Combine(DataFolder, "short.txt");
            File.WriteAllText(file, "a,b\n");
            using (MyFileDataReader reader = new MyFileDataReader(file, ",", 3))
            {
                Assert.True(reader.Read());
                Assert.Equal("b", reader.GetValue(1));
                Assert.Throws<IndexOutOfRangeException>(() => reader.GetValue(2));
                object[] values = { "x", "y", "z", "w" };
                // GetValues fills only the line's two fields and returns 2, leaving z and w in
                // place.
                Assert.Equal(2, reader.GetValues(values));
                Assert.Equal(new object[] { "a", "b", "z", "w" }, values);
                Assert.Equal(typeof(string), reader.GetFieldType(0));
            }
        }
    }
}
