using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using AlsaVik;
using Xunit;

namespace AlsaVik.Tests
{
    /// <summary>
    /// There is one field of each column kind, so the round trip covers every reader and writer.
    /// </summary>
    public class Item : xDataRow
    {
        [xDataPrimaryKey] public xDataInt Id = new xDataInt(0, false);
        [xDataIndexKey("ByName")] public xDataString Name = new xDataString("", false);
        public xDataBool Flag = new xDataBool(false, false);
        public xDataSByte SByteValue = new xDataSByte(0, false);
        public xDataByte ByteValue = new xDataByte(0, false);
        public xDataShort ShortValue = new xDataShort(0, false);
        public xDataUShort UShortValue = new xDataUShort(0, false);
        public xDataUInt UIntValue = new xDataUInt(0, false);
        public xDataLong LongValue = new xDataLong(0, false);
        public xDataULong ULongValue = new xDataULong(0, false);
        public xDataFloat FloatValue = new xDataFloat(0, false);
        public xDataDouble DoubleValue = new xDataDouble(0, false);
        public xDataDecimal Price = new xDataDecimal(0, false);
        public xDataDateTime When = new xDataDateTime(new DateTime(2000, 1, 1), false);
    }

    public class Slot : xDataRow
    {
        [xDataPrimaryKey] public xDataInt Owner = new xDataInt(0, false);
        [xDataPrimaryKey] public xDataString Place = new xDataString("", false);
        public xDataInt Count = new xDataInt(0, false);
    }

    /// <summary>
    /// The key is both primary and auto-increment, so the database assigns the numbers.
    /// </summary>
    public class Ticket : xDataRow
    {
        [xDataPrimaryKey, xDataAutoIncrement] public xDataInt TicketId = new xDataInt(0, false);
        public xDataString Topic = new xDataString("", false);
    }

    public class DatabaseTests
    {
        /// <summary>
        /// Every part but the type is null or 0. Unlike the file tests, nothing is deleted
        /// afterwards.
        /// </summary>
        static xDBConnectionInfo Memory() { return new xDBConnectionInfo(xDBConnection.eType.SQLite, null, 0, null, null, null); }

        [Fact]
        public void ConnectionRunsStatementsAndReadsEachKind()
        {
            using (xDBConnection Db = new xDBConnection(Memory()))
            {
                Assert.True(Db.Connect());
                // The TINYINT(1) column is read as bool, and the date is stored in a TEXT column.
                Assert.True(Db.NonQuery("CREATE TABLE t (s TEXT, b TINYINT(1), i INT, l BIGINT, f FLOAT, d DOUBLE, m DECIMAL(20,4), w TEXT)"));
                // The quote in O'Neil is doubled, as SQL requires.
                Assert.True(Db.NonQuery("INSERT INTO t VALUES ('O''Neil 한글', 1, -7, 9000000000, 1.5, 2.25, 12.5, '2026-12-13 10:20:30')"));
                Assert.True(Db.NonQuery("UPDATE t SET i = 42 WHERE i = -7"));
                Assert.True(Db.Query("SELECT * FROM t"));
                Assert.Equal(8, Db.FieldCount());
                Assert.True(Db.ReadNext());
                Assert.Equal("O'Neil 한글", Db.ReadColumnString("s"));
                Assert.True(Db.ReadColumnBool("b"));
                Assert.Equal(42, Db.ReadColumnInt("i"));
                // The same int column is read through each narrower reader.
                Assert.Equal((short)42, Db.ReadColumnShort("i"));
                Assert.Equal((byte)42, Db.ReadColumnByte("i"));
                Assert.Equal((sbyte)42, Db.ReadColumnSByte("i"));
                Assert.Equal((ushort)42, Db.ReadColumnUShort("i"));
                Assert.Equal(42u, Db.ReadColumnUInt("i"));
                // 9000000000 is past int range, so this exercises the BIGINT path.
                Assert.Equal(9000000000L, Db.ReadColumnLong("l"));
                Assert.Equal(9000000000UL, Db.ReadColumnULong("l"));
                Assert.Equal(1.5f, Db.ReadColumnFloat("f"));
                Assert.Equal(2.25, Db.ReadColumnDouble("d"));
                Assert.Equal(12.5m, Db.ReadColumnDecimal("m"));
                Assert.Equal(new DateTime(2026, 12, 13, 10, 20, 30), Db.ReadColumnDateTime("w"));
                Assert.False(Db.ReadNext());
                Db.CloseQuery();
                Assert.True(Db.NonQuery("DELETE FROM t"));
                Assert.True(Db.Query("SELECT * FROM t"));
                Assert.False(Db.ReadNext());
                // Bad SQL and a missing table give false rather than throwing.
                Assert.False(Db.NonQuery("SELEC nonsense"));
                Assert.False(Db.Query("SELECT * FROM missing"));
            }
        }

        [Fact]
        public void FileDatabaseKeepsDataAcrossCloseAndReconnect()
        {
            string File = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            // There is no Connect here. NonQuery and, after Close, Query both open the connection
            // when needed.
            xDBConnection Db = new xDBConnection(new xDBConnectionInfo(xDBConnection.eType.SQLite, null, 0, File, null, null));
            Assert.True(Db.NonQuery("CREATE TABLE t (v INT)"));
            Assert.True(Db.NonQuery("INSERT INTO t VALUES (5)"));
            Db.Close();
            Assert.False(Db.Opened);
            Assert.True(Db.Query("SELECT v FROM t"));
            Assert.True(Db.ReadNext());
            Assert.Equal(5, Db.ReadColumnInt("v"));
            Thread.Sleep(5100);
            Assert.True(Db.Connect());
            Db.Close();
            System.IO.File.Delete(File);
        }

        [Fact]
        public void AdapterSavesAddedChangedAndDeletedRows()
        {
            xDBConnection Db = new xDBConnection(Memory());
            Assert.True(Db.NonQuery("CREATE TABLE p (id INTEGER PRIMARY KEY, n INT)"));
            Assert.True(Db.NonQuery("INSERT INTO p VALUES (1, 10)"));
            Assert.True(Db.NonQuery("INSERT INTO p VALUES (2, 20)"));
            var Adapter = Db.CreateAdapter("SELECT id, n FROM p");
            DataTable Table = new DataTable();
            Adapter.Fill(Table);
            Assert.Equal(2, Table.Rows.Count);
            Table.Rows[0]["n"] = 11;
            // Delete only marks the row; the adapter removes it on update.
            Table.Rows[1].Delete();
            Table.Rows.Add(3, 30);
            Assert.True(Db.UpdateTable(Table, Adapter));
            DataTable Back = new DataTable();
            Db.CreateAdapter("SELECT id, n FROM p ORDER BY id").Fill(Back);
            // Row 2 is gone, row 1 is changed and row 3 is added, all in one UpdateTable call.
            Assert.Equal(new[] { "1:11", "3:30" }, new[] { Back.Rows[0]["id"] + ":" + Back.Rows[0]["n"], Back.Rows[1]["id"] + ":" + Back.Rows[1]["n"] });
        }
    }
}

namespace AlsaVik.Tests
{
    public class DataTableTests
    {
        static xDBConnectionInfo Memory() { return new xDBConnectionInfo(xDBConnection.eType.SQLite, null, 0, null, null, null); }

        [Fact]
        public void TableRowsRoundTripThroughTheDatabase()
        {
            xDBConnection Db = new xDBConnection(Memory());
            xDataTable<Item> Table = new xDataTable<Item>();
            Assert.True(Table.DBCreate(Db));

            Item Row = Table.InsertRow("7");
            Row.Name.Value = "O'Neil 한글"; Row.Flag.Value = true; Row.SByteValue.Value = 5; Row.ByteValue.Value = 200;
            Row.ShortValue.Value = -300; Row.UShortValue.Value = 30000; Row.UIntValue = 2000000000u;
            Row.LongValue.Value = -9000000000; Row.ULongValue.Value = 9000000000; Row.FloatValue.Value = 1.5f;
            Row.DoubleValue.Value = 2.25; Row.Price.Value = 1234.5678m; Row.When.Value = new DateTime(2026, 12, 13, 10, 20, 30);
            Assert.True(Table.DBUpdate(Db));

            xDataTable<Item> Back = new xDataTable<Item>();
            Assert.True(Back.DBSelect(Db, "SELECT * FROM `Item`", true));
            Assert.Equal("7", Back.RowKey);
            Item Read = Back["7"];
            Assert.Equal("O'Neil 한글", Read.Name.Value);
            Assert.True(Read.Flag.Value);
            Assert.Equal(5, Read.SByteValue.Value);
            Assert.Equal(200, Read.ByteValue.Value);
            Assert.Equal(-300, Read.ShortValue.Value);
            Assert.Equal(30000, Read.UShortValue.Value);
            Assert.Equal(2000000000u, Read.UIntValue.Value);
            Assert.Equal(-9000000000, Read.LongValue.Value);
            Assert.Equal(9000000000UL, Read.ULongValue.Value);
            Assert.Equal(1.5f, Read.FloatValue.Value);
            Assert.Equal(2.25, Read.DoubleValue.Value);
            Assert.Equal(1234.5678m, Read.Price.Value);
            Assert.Equal(new DateTime(2026, 12, 13, 10, 20, 30), Read.When.Value);

            Read.Name.Value = "changed";
            Read.State = xDataRow.eState.Update;
            // Only the modified column goes into SET, and the WHERE clause uses the primary key.
            Assert.Equal("UPDATE `Item` SET `Name`='changed' WHERE `Id`=7", Back.DBAdapter.MakeQueryUpdate(Read));
            Assert.True(Back.DBUpdate(Db));
            Assert.True(Table.DBSelect(Db, "SELECT * FROM `Item`", true));
            Assert.Equal("changed", Table["7"].Name.Value);

            Table.DeleteRow("7");
            Assert.True(Table.DBUpdate(Db));
            // A deleted row leaves the table only once DBUpdate has run.
            Assert.Equal(0, Table.Count);
            Assert.True(Back.DBSelect(Db, "SELECT * FROM `Item`", true));
            Assert.Equal(0, Back.Count);

            Item Loose = new Item();
            Loose.Id.Value = 9;
            Loose.Name.Value = "loose";
            // DBInsert writes a row that was never added to the table.
            Assert.True(Table.DBInsert(Db, Loose));
            Assert.True(Back.DBSelect(Db, "SELECT * FROM `Item`", true));
            Assert.Equal("loose", Back["9"].Name.Value);

            CultureInfo Culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma. The round trip checks that numbers in the SQL do
            // not follow the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Item Comma = Table.InsertRow("88");
                Comma.Price.Value = 12.5m; Comma.DoubleValue.Value = 0.5;
                Assert.True(Table.DBUpdate(Db));
                Assert.True(Back.DBSelect(Db, "SELECT * FROM `Item` WHERE `Id`=88", true));
                Assert.Equal(12.5m, Back["88"].Price.Value);
                Assert.Equal(0.5, Back["88"].DoubleValue.Value);
            }
            finally { CultureInfo.CurrentCulture = Culture; }
            Assert.True(Table.DBDrop(Db));
            // Once the table is dropped, a select returns false.
            Assert.False(Back.DBSelect(Db, "SELECT * FROM `Item`", true));
        }

        [Fact]
        public void CompositeKeysJoinTheirPartsAndAutoIncrementKeysAreNumbered()
        {
            xDBConnection Db = new xDBConnection(Memory());
            xDataTable<Slot> Table = new xDataTable<Slot>();
            // A composite key is written as a PRIMARY KEY clause, and string columns are TEXT.
            Assert.Equal("CREATE TABLE IF NOT EXISTS `Slot` (`Owner` INT,`Place` TEXT,`Count` INT, PRIMARY KEY(`Owner`,`Place`))", Table.DBAdapter.MakeQueryCreate(Db, new Slot()));
            Assert.True(Table.DBCreate(Db));
            // The key "3.bag" splits on '.' into Owner 3 and Place "bag".
            Slot Row = Table.InsertRow("3.bag");
            Row.Count.Value = 4;
            Assert.Equal("INSERT INTO `Slot` (`Owner`,`Place`,`Count`) VALUES (3,'bag',4)", Table.DBAdapter.MakeQueryInsert(Row));
            Assert.Equal("DELETE FROM `Slot` WHERE `Owner`=3 AND `Place`='bag'", Table.DBAdapter.MakeQueryDelete(Row));
            Assert.Equal("SELECT * FROM `Slot` WHERE `Owner`=3 AND `Place`='bag'", Table.DBAdapter.MakeQuerySelect(Row));
            Assert.True(Table.DBUpdate(Db));
            Assert.True(Table.DBSelect(Db, Table.DBAdapter.MakeQuerySelect(Row), true));
            Assert.Equal("3.bag", Table.RowKey);
            Assert.Equal(4, Table["3.bag"].Count.Value);
            // A key with fewer parts than key columns throws.
            Assert.Throws<xException>(() => Table.InsertRow("3"));

            xDataTable<Ticket> Tickets = new xDataTable<Ticket>();
            Assert.True(Tickets.DBCreate(Db));
            foreach (string Topic in new[] { "a", "b" })
            {
                Ticket New = new Ticket();
                New.Topic.Value = Topic;
                Assert.True(Tickets.DBInsert(Db, New));
            }
            Assert.True(Tickets.DBSelect(Db, "SELECT * FROM `Ticket`", true));
            Assert.Equal(2, Tickets.Count);
            // Numbers run from 1 in insert order, so "b" gets 2.
            Assert.Equal("b", Tickets["2"].Topic.Value);

            // Rows inserted with no key both reach the database; a pending update survives the
            // reload that follows an insert.
            Tickets.InsertRow().Topic.Value = "c";
            Tickets.InsertRow().Topic.Value = "d";
            Assert.Equal(4, Tickets.Count);
            Tickets["1"].Topic.Value = "a2";
            Tickets["1"].State = xDataRow.eState.Update;
            Assert.True(Tickets.DBAdapter.Insert(Db));
            Assert.Equal("a2", Tickets["1"].Topic.Value);
            Assert.True(Tickets.DBUpdate(Db));
            Assert.True(Tickets.DBSelect(Db, "SELECT * FROM `Ticket`", true));
            // Rows come back in key order 1 to 4.
            Assert.Equal(new[] { "a2", "b", "c", "d" }, Array.ConvertAll(Tickets.Rows.Values, Row => (string)Row.Topic.Value));
        }
    }

    public class PoolTests
    {
        [Fact]
        public void PoolLendsConnectionsAndWaitersGetTheOneHandedBack()
        {
            string File = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            xDBConnectionInfo Info = new xDBConnectionInfo(xDBConnection.eType.SQLite, null, 0, File, null, null);
            // The pool for this info holds one connection.
            xDBConnector.Create(Info, 1);
            // With false the constructor does not wait, so a second borrower gets a null
            // connection while the pool is empty.
            xDBConnector First = new xDBConnector(Info, false);
            Assert.NotNull(First.DBConnection);
            Assert.True(First.DBConnection.NonQuery("CREATE TABLE t (v INT)"));
            using (xDBConnector Empty = new xDBConnector(Info, false))
                Assert.Null(Empty.DBConnection);

            xDBConnection Lent = First.DBConnection;
            // With true the borrower waits until a connection is handed back.
            Task<xDBConnection> Waiter = Task.Run(() => { using (xDBConnector C = new xDBConnector(Info, true)) return C.DBConnection; });
            // The pause only gives the waiter time to block before checking that it has not
            // finished.
            Thread.Sleep(50);
            Assert.False(Waiter.IsCompleted);
            First.Dispose();
            // Disposing First hands the very same connection object to the waiter.
            Assert.Same(Lent, Waiter.Result);
            // Info that was never created gives null.
            Assert.Null(new xDBConnector(new xDBConnectionInfo(xDBConnection.eType.SQLite, null, 0, "unknown.db", null, null), false).DBConnection);
            xDBConnector.Remove(Info);
            Lent.Close();
            System.IO.File.Delete(File);
        }
    }
}
