/*
 * Unit tests drive AlsaVik's core helpers through their public surface: encryption, bit measures,
 * XOR-masked holders, loose and typed data values with schemas read from a row class, parsing,
 * paths, timing, synchronisation, tracing and logging. Each test class stands alone, and the
 * assertions pin exact results and output formats. Many helpers keep process-wide state, such as
 * static flags, a static trace log and files in the working folder. Printed output is checked by
 * swapping Console.Out through Capture.Console, so tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlsaVik;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlsaVik.Tests
{
    static class Capture
    {
        /// <summary>What the action wrote to the console.</summary>
        public static string Console(Action Action)
        {
            // SetOut is global, so anything any thread prints during the action lands in Writer;
            // the finally restores the old writer even when the action throws, so later tests
            // still print normally.
            TextWriter Old = System.Console.Out;
            StringWriter Writer = new StringWriter();
            System.Console.SetOut(Writer);
            try { Action(); }
            finally { System.Console.SetOut(Old); }
            return Writer.ToString();
        }
    }

    public class CryptogramTests
    {
        const string IV = "0123456789abcdef", Key = "0123456789abcdef0123456789abcdef";

        [Fact]
        public void StringsAndBytesRoundTripAndAWrongKeyGivesNull()
        {
            string Secret = xCryptogram.EncryptString("héllo 한글 ¡", IV, Key);
            Assert.NotEqual("héllo 한글 ¡", Secret);
            Assert.Equal("héllo 한글 ¡", xCryptogram.DecryptString(Secret, IV, Key));
            // A wrong key gives null rather than an exception or garbled text.
            Assert.Null(xCryptogram.DecryptString(Secret, IV, "fedcba9876543210fedcba9876543210"));
            Assert.Null(xCryptogram.EncryptString("x", "short", Key));

            byte[] Data = Encoding.ASCII.GetBytes("--payload--");
            // The 7 and 2 select the seven bytes "payload" starting at offset 2 of "--payload--",
            // and those seven bytes come out as 16.
            byte[] Sealed = xCryptogram.Encrypt(Data, IV, Key, 7, 2);
            Assert.Equal(16, Sealed.Length);
            Assert.Equal("payload", Encoding.ASCII.GetString(xCryptogram.Decrypt(Sealed, IV, Key)));
            byte[] Framed = new byte[] { 9, 9 }.Concat(Sealed).ToArray();
            // Two frame bytes (9, 9) are put ahead of the sealed data, so decryption reads
            // Sealed.Length (16) bytes starting at offset 2.
            Assert.Equal("payload", xCryptogram.DecryptString(Framed, IV, Key, Sealed.Length, 2));
            // With only DataOffset 4, everything from byte 4 to the end is sealed: "yload--",
            // seven bytes, again giving 16.
            byte[] Tail = xCryptogram.Encrypt(Encoding.ASCII.GetBytes("--payload--"), IV, Key, DataOffset: 4);
            Assert.Equal(16, Tail.Length);
            Assert.Equal("yload--", xCryptogram.DecryptString(new byte[] { 9, 9 }.Concat(Tail).ToArray(), IV, Key, DataOffset: 2));
        }
    }

    public class BitTests
    {
        [Fact]
        public void BitCountAndBitSizeOfEachType()
        {
            // BitCount counts set bits: (sbyte)-1 is 0xFF, giving 8; sbyte.MinValue is 0x80,
            // giving 1; 0b1011 gives 3.
            Assert.Equal(new[] { 8, 1, 3, 0 }, new[] { xBit.BitCount((sbyte)-1), xBit.BitCount(sbyte.MinValue), xBit.BitCount((byte)0b1011), xBit.BitCount((byte)0) });
            Assert.Equal(new[] { 16, 16, 32, 32, 64, 64 }, new[] { xBit.BitCount((short)-1), xBit.BitCount(ushort.MaxValue), xBit.BitCount(-1), xBit.BitCount(uint.MaxValue), xBit.BitCount(-1L), xBit.BitCount(ulong.MaxValue) });
            // BitSize counts the bits of the magnitude, with 1 for zero: -5 has magnitude 101,
            // giving 3, and 255 gives 8.
            Assert.Equal(new[] { 1, 3, 8, 8 }, new[] { xBit.BitSize((sbyte)0), xBit.BitSize((sbyte)-5), xBit.BitSize(sbyte.MinValue), xBit.BitSize((byte)255) });
            Assert.Equal(new[] { 16, 16, 32, 32, 64, 64 }, new[] { xBit.BitSize(short.MinValue), xBit.BitSize(ushort.MaxValue), xBit.BitSize(int.MinValue), xBit.BitSize(uint.MaxValue), xBit.BitSize(long.MinValue), xBit.BitSize(ulong.MaxValue) });
            Assert.Equal(new[] { 3, 10 }, new[] { xBit.BitSize((short)-5), xBit.BitSize(1000) });
            // The sizes match the magnitude scaled by ten to the power of the second argument:
            // 1.25 × 100 = 125 fits in 7 bits, and -1.5 × 1000 = 1500 needs 11.
            Assert.Equal(new[] { 7, 1, 11 }, new[] { xBit.BitSize(1.25f, 2), xBit.BitSize(0.0, 3), xBit.BitSize(-1.5, 3) });
        }
    }

    public class XorTests
    {
        /// <summary>
        /// Reads the private instance field mValue by reflection; a holder without a field of that
        /// name makes GetField return null and the test fail.
        /// </summary>
        static object Stored(object Holder) { return Holder.GetType().GetField("mValue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Holder); }

        [Fact]
        public void EachHolderMasksItsFieldAndGivesTheValueBackExactly()
        {
            object[] Holders = { new xXorByte(7), new xXorSByte(-7), new xXorShort(-700), new xXorUShort(700), new xXorInt(-70000), new xXorUInt(70000u),
                new xXorLong(-7000000000), new xXorULong(7000000000), new xXorFloat(1.5f), new xXorDouble(2.25), new xXorDecimal(99999.9999m), new xXorString("mask me") };
            object[] Values = { (byte)7, (sbyte)-7, (short)-700, (ushort)700, -70000, 70000u, -7000000000L, 7000000000UL, 1.5f, 2.25, 99999.9999m, "mask me" };
            for (int i = 0; i < Holders.Length; i++)
            {
                // The stored field must differ from the plain value, while the Value property must
                // still give it back exactly, including a decimal with four fractional digits and
                // a string.
                Assert.NotEqual(Values[i], Stored(Holders[i]));
                Assert.Equal(Values[i], Holders[i].GetType().GetProperty("Value").GetValue(Holders[i]));
            }
            Assert.Equal(0.1m, new xXorDecimal(0.1m).Value);
            Assert.Equal(-12.5m, new xXorObject(-12.5m).Value);
            Assert.Equal(42, (int)new xXorObject(42).Value);
            // xXorObject converts from a string and back by cast; a null string gives a holder
            // whose Value is null.
            Assert.Equal("text", (string)(xXorObject)"text");
            string Missing = null;
            Assert.Null(((xXorObject)Missing).Value);
        }
    }

    public class DataTests
    {
        [Fact]
        public void LooseHolderKeepsDictionariesListsAndValues()
        {
            // xData converts implicitly from dictionaries, lists, strings and numbers, and is
            // indexed by key or by position.
            xData Root = new Dictionary<string, xData>();
            Root["name"] = "hero";
            Root["level"] = 12;
            Root["items"] = new List<xData> { 1.5, true };
            Assert.Equal("hero", (string)Root["name"]);
            Assert.Equal(12, (int)Root["level"]);
            Assert.Equal(1.5, (double)Root["items"][0]);
            Assert.True((bool)Root["items"][1]);
            Assert.Equal(2, ((List<xData>)Root["items"]).Count);
            // A stored int does not widen to long: the cast throws InvalidCastException, so a read
            // must use the stored type.
            Assert.Throws<InvalidCastException>(() => (long)Root["level"]);
            // A missing key throws KeyNotFoundException instead of giving null.
            Assert.Throws<KeyNotFoundException>(() => Root["missing"]);
        }

        [Fact]
        public void DataObjectsConvertFlagAndMeasure()
        {
            // Created with false as the last argument, the object reports Modify as false.
            xDataObject Twelve = xDataObject.CreateDataObject(typeof(xDataInt), "12", false);
            Assert.IsType<xDataInt>(Twelve);
            Assert.Equal(12, (int)Twelve);
            Assert.False(Twelve.Modify);
            // Text that cannot be parsed gives 0, and 300 does not fit a byte, so it gives 0
            // rather than wrapping to 44.
            Assert.Equal(0, (int)xDataObject.CreateDataObject(typeof(xDataInt), "abc", true));
            Assert.Equal(0, (byte)xDataObject.CreateDataObject(typeof(xDataByte), 300, true));
            Assert.Equal(99999.9999m, (decimal)xDataObject.CreateDataObject(typeof(xDataDecimal), "99999.9999", true));
            Assert.Equal(new DateTime(2026, 1, 2), (DateTime)xDataObject.CreateDataObject(typeof(xDataDateTime), "2026-01-02", true));
            Assert.True((bool)xDataObject.CreateDataObject(typeof(xDataBool), 1, true));
            Assert.Equal("7", xDataObject.CreateDataObject(typeof(xDataString), 7, true).ToString());

            xDataInt Value = new xDataInt(5, false);
            Assert.False(Value.Modify);
            // Setting Value marks the object modified.
            Value.Value = 6;
            Assert.True(Value.Modify);
            Assert.Equal("6", Value.ToString());

            // Each literal converts implicitly to its typed data object; decimal gives precision
            // and scale as "20,4", double gives empty text, and a one-character string still
            // reports "32".
            Assert.Equal(new[] { "1", "4", "6", "11", "20", "", "20,4", "32" }, new xDataObject[] { true, (byte)1, (short)1, 1, 1L, 1.5, 1m, "s" }.Select(o => o.GetDBLength()));
            xDataObject None = null;
            // A null data object casts to the type's default (0, null, DateTime.MinValue, false)
            // instead of throwing.
            Assert.Equal(0, (int)None);
            Assert.Null((string)None);
            Assert.Equal(new DateTime(), (DateTime)None);
            Assert.False((bool)(xDataBool)null);
        }

        /// <summary>
        /// Public fields of data-object types become columns in declaration order, and the plain
        /// int field is left out; the two primary-key fields form one composite key.
        /// </summary>
        public class Gear : xDataRow
        {
            [xDataPrimaryKey] public xDataInt Id = new xDataInt(0, false);
            [xDataPrimaryKey] public xDataByte Slot = new xDataByte(0, false);
            [xDataIndexKey("ByName")] public xDataString Name = new xDataString("", false);
            [xDataAutoIncrement] public xDataLong Serial = new xDataLong(0, false);
            public int NotAColumn = 3;
        }

        [Fact]
        public void SchemaComesFromTheRowClass()
        {
            xSchemaTable<Gear> Schema = new xSchemaTable<Gear>();
            Assert.Equal("Gear", Schema.Name);
            // Column order follows the field order, and the "Primary" index comes before the named
            // "ByName" index.
            Assert.Equal(new[] { "Id", "Slot", "Name", "Serial" }, Schema.Columns.Keys);
            Assert.Equal(new[] { "Primary", "ByName" }, Schema.IndexKeys.Keys);
            Assert.Equal(new[] { "Name" }, Schema.IndexKeys["ByName"].Keys);
            // A composite primary key joins its column names with a dot.
            Assert.Equal("Id.Slot", Schema.GetPrimaryKey());
            Assert.Equal(typeof(xDataByte), Schema.Columns["Slot"].DataType);
            // The length matches the "32" that GetDBLength gives for a string.
            Assert.Equal("32", Schema.Columns["Name"].Length);
            Assert.True(Schema.Columns["Serial"].AutoIncrement);
            // Columns gives null for a name that is not a column, where a plain Dictionary indexer
            // would throw.
            Assert.Null(Schema.Columns["NotAColumn"]);
            // Every field initialiser passes false, so a new row starts with no modified value.
            Assert.DoesNotContain(new Gear().Values, v => v.Modify);
        }
    }

    public class TypeAndSystemTests
    {
        [Fact]
        public void StringToObjectParsesEachListedType()
        {
            object[] Samples = { "", 0, 0u, 0UL, (byte)0, (short)0, (ushort)0, 0L, 0f, 0.0, false, DateTime.MinValue, (sbyte)0, 0m };
            string[] Texts = { "x", "-4", "4", "4", "4", "-4", "4", "-4", "1.5", "2.5", "True", "2026-01-02", "-4", "1.25" };
            for (int i = 0; i < Samples.Length; i++)
            {
                // The sample's type alone decides the parse, and the result must have exactly that
                // type.
                object Result = xType.StringToObject(Samples[i], Texts[i]);
                Assert.IsType(Samples[i].GetType(), Result);
                // Results are formatted with the invariant culture so that "1.5" does not depend
                // on the machine's decimal separator; dates are formatted as yyyy-MM-dd and bools
                // as "True".
                Assert.Equal(Texts[i], Result is DateTime ? ((DateTime)Result).ToString("yyyy-MM-dd") : Result is bool ? Result.ToString() : Convert.ToString(Result, System.Globalization.CultureInfo.InvariantCulture));
            }
            Assert.Null(xType.StringToObject(new object(), "1"));
            Assert.Throws<FormatException>(() => xType.StringToObject(0, "abc"));
            Assert.True(xType.IsMethod(typeof(xType), "IsMethod"));
            Assert.False(xType.IsMethod(typeof(xType), "Missing"));
        }

        [Fact]
        public void PathHelpersUseThisSystemsSeparator()
        {
            // These expectations hold only on a system whose separator is "/".
            Assert.Equal("/", xSystem.DirSpliter);
            // Backslashes are turned into the separator.
            Assert.Equal("a/b/c.txt", xSystem.GetPathName(@"a\b/c.txt"));
            Assert.Equal(Directory.GetCurrentDirectory(), xSystem.GetCurrentDirectory());
            // ".." is resolved: /tmp/y/../x becomes /tmp/x.
            Assert.Equal("/tmp/x", xSystem.GetFullPath("/tmp/y/../x"));
            Assert.Equal("/tmp/y", xSystem.GetDirectoryName("/tmp/y/z"));
        }
    }

    public class TimingTests
    {
        [Fact]
        public void StopWatchKeepsLastPeakMinAndAverage()
        {
            xStopWatch Watch = new xStopWatch(100);
            Watch.Start(10);
            // Times are in seconds: End(10.1) after Start(10) measures 0.1, and End returns false
            // for a short interval.
            Assert.False(Watch.End(10.1));
            Watch.Start(20);
            Assert.False(Watch.End(20.3));
            Assert.Equal(0.3, Watch.Last, 9);
            Assert.Equal(0.3, Watch.Peak, 9);
            Assert.Equal(0.1, Watch.Min, 9);
            // End measures from the last Start at 20, so Last is about 1000.3, well above the 100
            // given to the constructor, and End returns true.
            Assert.True(Watch.End(Watch.EndTime + 1000));
            Assert.Equal((0.1 + 0.3 + Watch.Last) / 3, Watch.Avg, 9);

            xStopWatch Check = new xStopWatch(0);
            Check.Start(1000);
            // Each Check measures from the same Start at 1000, so the second gives 0.3 rather than
            // 0.2, and the average of 0.1 and 0.3 is 0.2.
            Assert.True(Check.Check(1000.1));
            Assert.True(Check.Check(1000.3));
            Assert.Equal(0.2, Check.Avg, 9);
            Assert.Equal(0.1, Check.Min, 9);
            Assert.Matches(@"^StopWatch : load = \d+\.\d{5}sec$", Check.GetSectionString("load"));
        }

        [Fact]
        public void SyncObjectChangesOnlyOnTheGivenCondition()
        {
            xSyncObject<int> Counter = new xSyncObject<int>(0);
            // Each of four workers does 1000 compare-and-set increments, retrying whenever another
            // worker changed the value after it was read; the total of 4000 shows that no
            // increment was lost.
            Parallel.For(0, 4, Worker => { for (int i = 0; i < 1000; i++) { int Seen; do { Seen = Counter.Value; } while (!Counter.EqualChange(Seen, Seen + 1)); } });
            Assert.Equal(4000, (int)Counter);
            xSyncObject<string> Name = new xSyncObject<string>("a");
            // UnequalChange sets the new value only when the current one differs from the first
            // argument: "a" equals the current "a", so nothing changes, while "z" differs and "b"
            // is stored.
            Assert.False(Name.UnequalChange("a", "b"));
            Assert.True(Name.UnequalChange("z", "b"));
            Assert.Equal("b", (string)Name);
        }
    }

    public class TraceTests
    {
        /// <summary>
        /// Without inlining, Outer and Inner keep their own stack frames, so the trace names them
        /// as TraceTests::Outer and TraceTests::Inner.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Outer() { using (new xTrace()) { Inner(); } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Inner() { using (new xTrace()) { } }

        [Fact]
        public void NestedScopesAreIndentedAndDumped()
        {
            // Entries left from earlier calls would change the line count.
            xTrace.Clear();
            Outer();
            string Console = Capture.Console(xTrace.DumpConsole);
            // The first 31 characters of each line are dropped before matching; the rest holds
            // five digits, one tab per nesting level, ">" on entry, and "<" plus "=>" and the
            // elapsed number on exit.
            string[] Lines = Console.Split('\n').Where(l => l.Length > 0).Select(l => l.TrimEnd('\r').Substring(31)).ToArray();
            Assert.True(4 == Lines.Length, Console);
            Assert.Matches(@"^\d{5}>TraceTests::Outer", Lines[0]);
            Assert.Matches(@"^\d{5}\t>TraceTests::Inner", Lines[1]);
            Assert.Matches(@"^\d{5}\t<TraceTests::Inner=>[\d.E-]+", Lines[2]);
            Assert.Matches(@"^\d{5}<TraceTests::Outer=>", Lines[3]);
            // A dump empties the log, so a second dump prints nothing.
            Assert.Equal("", Capture.Console(xTrace.DumpConsole));

            Outer();
            File.Delete("trace.log");
            // One Outer call dumped to trace.log with the title "run 1" gives eight lines, with
            // the title on the third; the file is deleted first so only this dump is counted.
            xTrace.DumpFile("run 1");
            string[] Logged = File.ReadAllLines("trace.log");
            Assert.Equal("run 1", Logged[2]);
            Assert.Equal(8, Logged.Length);

            int OldMax = xTrace.MaxLogSize;
            // With MaxLogSize at 2, only two of the four entries from one Outer call are kept; the
            // old limit is restored for the later calls.
            xTrace.MaxLogSize = 2;
            Outer();
            Assert.Equal(2, Capture.Console(xTrace.DumpConsole).Split('\n').Count(l => l.Length > 0));
            xTrace.MaxLogSize = OldMax;
            Outer();
            // Clear drops pending entries without printing them.
            xTrace.Clear();
            Assert.Equal("", Capture.Console(xTrace.DumpConsole));
            Thread Watcher = (Thread)typeof(xTrace).GetField("sThread", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // The private static sThread is a background thread, so it does not keep the process
            // alive at exit.
            Assert.True(Watcher.IsBackground);
        }
    }

    public class DebugTests
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Thrower() { throw new xException("bad"); }

        [Fact]
        public void LogsOnlyWhileOnAndLimitCounts()
        {
            xDebug.IsOutLog = false;
            // With IsOutLog off, Log prints nothing, but LogWarning still prints.
            Assert.Equal("", Capture.Console(() => xDebug.Log("quiet")));
            Assert.Contains("warned", Capture.Console(() => xDebug.LogWarning("warned")));
            xDebug.IsOutLog = true;
            try
            {
                string Line = Capture.Console(() => xDebug.Log("loud", 2));
                // A line holds the local time to the millisecond in brackets, then "[AlsaVik]",
                // then the message and the extra arguments joined by a comma.
                Assert.Matches(@"\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}\] \[AlsaVik\] loud,2", Line);
                // Three calls with a limit of 2 print twice; the key includes this test object's
                // hash code, so counts kept under other keys do not enter the tally.
                string Limited = Capture.Console(() => { for (int i = 0; i < 3; i++) xDebug.LogLimit("key-" + GetHashCode(), "once", 2); });
                // Splitting on "once" gives one more piece than there are occurrences: three
                // pieces for two prints.
                Assert.Equal(2, Limited.Split("once").Length - 1);
                string Where = Capture.Console(() => xDebug.LogLimit("where-" + GetHashCode(), "here"));
                Assert.Contains("LogsOnlyWhileOnAndLimitCounts", Where);
                // The printed position names the test that called LogLimit, not LogLimit itself.
                Assert.DoesNotContain("xDebug.LogLimit", Where);

                // With IsDump on, Log also writes to AlsaVik-<local date>.log in the working
                // folder; the file is deleted before and after so only this line is checked.
                string File = string.Format("AlsaVik-{0:yyyy-MM-dd}.log", DateTime.Now);
                System.IO.File.Delete(File);
                xDebug.IsDump = true;
                Capture.Console(() => xDebug.Log("to the file"));
                xDebug.IsDump = false;
                Assert.Contains("to the file", System.IO.File.ReadAllText(File));
                System.IO.File.Delete(File);
            }
            finally { xDebug.IsOutLog = false; }
        }

        [Fact]
        public void PositionsNameTheCaller()
        {
            // Depth 1 names the method that called CallFunctionPos, with or without the second
            // argument.
            Assert.StartsWith("DebugTests.PositionsNameTheCaller.", xDebug.CallFunctionPos(1));
            Assert.StartsWith("DebugTests.PositionsNameTheCaller.", xDebug.CallFunctionPos(1, true));
            // A depth past the end of the stack gives text that names IndexOutOfRange instead of
            // throwing.
            Assert.Contains("IndexOutOfRange", xDebug.CallFunctionPos(1000));
            Assert.Contains("DebugTests.PositionsNameTheCaller(", xDebug.StackTrace());
            Assert.StartsWith("DebugTests.Thrower.", Assert.Throws<xException>(() => Thrower()).Message);
            // An xException message is the throwing method's position, then "|" and the given
            // text.
            Assert.EndsWith("|bad", Assert.Throws<xException>(() => Thrower()).Message);
            // xDBException also takes the position of the method that constructs it.
            Assert.StartsWith("DebugTests.PositionsNameTheCaller.", new xDBException("db").Message);
        }
    }
}
