/*
 * Checks the date-period generator end to end by reading its rows back from time.db with raw SQL,
 * after calling DateTimePeriod.GenerateTable, EntityList.Save or starting the whole program. Query
 * opens a new connection for each call and returns the first column of the first row. Column and
 * Count are lookups built on Query, and Column finds rows by their DATES value. Integers are
 * compared as Int64 because that is how ExecuteScalar returns SQLite integers.
 */
using System;
using System.IO;
using System.Diagnostics;
using Microsoft.Data.Sqlite;
using XCode;
using Xunit;

namespace DateTimePeriodTable.Tests
{
    /// <summary>
    /// Runs the program's own code and reads back what it wrote to time.db. The tests share that
    /// file, so they stay in one class, which xunit does not run in parallel.
    /// </summary>
    public class DateTimePeriodTests
    {
        /// <summary>
        /// This is the path Save builds from AppContext.BaseDirectory and the connection name, so
        /// these reads only see the entity's rows when that connection name is time.
        /// </summary>
        static readonly String Db = "Data Source=" + Path.Combine(AppContext.BaseDirectory, "time.db");

        /// <summary>
        /// xunit creates a new instance for each test, so every test starts without the table; IF
        /// EXISTS keeps the very first run, before any table exists, from failing.
        /// </summary>
        public DateTimePeriodTests()
        {
            Query("DROP TABLE IF EXISTS DateTimePeriod");
        }

        static Object Query(String sql)
        {
            using (SqliteConnection conn = new SqliteConnection(Db))
            {
                conn.Open();
                SqliteCommand cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                return cmd.ExecuteScalar();
            }
        }

        static Object Column(String column, Int32 dates)
        {
            // Gives null when no row has that DATES value, because ExecuteScalar returns null on
            // an empty result.
            return Query(String.Format("SELECT \"{0}\" FROM DateTimePeriod WHERE DATES = {1}", column, dates));
        }

        static Int64 Count()
        {
            return (Int64)Query("SELECT COUNT(*) FROM DateTimePeriod");
        }

        [Fact]
        public void Main_Fills5000DaysFrom2010AndTellsTheUser()
        {
            // Started as its own process with standard input redirected, the program's ReadKey
            // throws instead of waiting, after the rows are saved and the message is printed.
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "DateTimePeriodTable.dll")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            String output;
            using (Process program = Process.Start(start))
            {
                output = program.StandardOutput.ReadToEnd();
                Assert.Contains("ReadKey", program.StandardError.ReadToEnd());
                program.WaitForExit();
            }

            Assert.Contains("插入完成，请打开bin目录的数据库文件", output);
            // Five thousand rows from 2010-01-01 end on 2023-09-09: the 13 years up to 2023-01-01
            // hold 4748 days, counting the leap years 2012, 2016 and 2020, and the remaining 4999
            // - 4748 = 251 days reach September 9.
            Assert.Equal(5000L, Count());
            Assert.Equal(20100101L, Query("SELECT MIN(DATES) FROM DateTimePeriod"));
            Assert.Equal(20230909L, Query("SELECT MAX(DATES) FROM DateTimePeriod"));
        }

        [Fact]
        public void GenerateTable_SavesOneRowADayWithEveryColumn()
        {
            // 2010-01-01 was a Friday, so the three rows run from Friday to Sunday, and the checks
            // below use the Sunday row.
            DateTimePeriod.GenerateTable(new DateTime(2010, 1, 1), 3);

            Assert.Equal(3L, Count());
            // SQLite has no date type, so the saved DateTime is read back as text.
            Assert.Equal("2010-01-03 00:00:00", Column("STAT_DATE", 20100103));
            // For Sunday 2010-01-03, DAYS_WEED is 7 because Monday counts as 1. WEEK_YEAR is 2
            // because weeks start on Sunday, which leaves January 1 and 2 in week 1.
            Object[] expected = { 201001L, 2010L, 1L, "1月", "星期日", 3L, 7L, 3L, 1L, 2L };
            String[] columns = { "YEAR_MONTH", "YEAR", "QUARTER", "MONTH", "WEEK", "DAYS_MONTH", "DAYS_WEED", "DAYS_YEAR", "MONTH_YEAR", "WEEK_YEAR" };
            for (Int32 i = 0; i < columns.Length; i++) Assert.Equal(expected[i], Column(columns[i], 20100103));
            Assert.Equal("星期五", Column("WEEK", 20100101));
        }

        /// <summary>
        /// 2012-01-01 was a Sunday, so week 1 of 2012 ends on Saturday the 7th and Sunday the 8th
        /// begins week 2, while the 8th is day 7 of its week and Monday the 9th is day 1.
        /// </summary>
        [Theory]
        [InlineData("2010-03-31", "QUARTER", 1)]
        [InlineData("2010-04-01", "QUARTER", 2)]
        [InlineData("2010-12-31", "QUARTER", 4)]
        [InlineData("2010-01-02", "WEEK_YEAR", 1)]
        [InlineData("2012-01-07", "WEEK_YEAR", 1)]
        [InlineData("2012-01-08", "WEEK_YEAR", 2)]
        [InlineData("2012-01-08", "DAYS_WEED", 7)]
        [InlineData("2012-01-09", "DAYS_WEED", 1)]
        public void GenerateTable_Rules(String date, String column, Int64 expected)
        {
            DateTime day = DateTime.Parse(date);
            DateTimePeriod.GenerateTable(day, 1);

            // The key is the date written as a yyyyMMdd number, so 2012-01-08 becomes 20120108.
            Assert.Equal(expected, Column(column, Convert.ToInt32(day.ToString("yyyyMMdd"))));
        }

        [Fact]
        public void GenerateTable_ZeroOrNegativeDaysSavesNothing()
        {
            DateTimePeriod.GenerateTable(new DateTime(2010, 1, 1), 0);
            DateTimePeriod.GenerateTable(new DateTime(2010, 1, 1), -1);

            // Count fails if the table is missing, so this test also expects the empty calls to
            // create the table that the constructor dropped.
            Assert.Equal(0L, Count());
        }

        [Fact]
        public void Entity_ChangedPropertiesAreValidatedOnSaveAndIndexerWritesAreNot()
        {
            EntityList<DateTimePeriod> list = new EntityList<DateTimePeriod>();
            list.Add(new DateTimePeriod { DATES = 20100101 });
            list.Add(new DateTimePeriod { DATES = 20100102, MONTH = "12345678901" });
            // The first entity is inserted before the second one fails validation, and the
            // transaction is never committed, so the zero count below shows that this insert was
            // rolled back.
            ArgumentOutOfRangeException e = Assert.Throws<ArgumentOutOfRangeException>(() => list.Save(true));
            Assert.Equal("MONTH", e.ParamName);
            Assert.Equal(0L, Count());

            DateTimePeriod model = new DateTimePeriod();
            // Values written through the indexer pass Save and are stored as they were given,
            // including the 11-character MONTH that was rejected above when it was set through the
            // property.
            model["DATES"] = 20100103;
            model["MONTH"] = "12345678901";
            // A name that is not a bound column is still kept by the indexer and read back
            // unchanged.
            model["NOT_A_COLUMN"] = 5;
            Assert.Equal(5, model["NOT_A_COLUMN"]);
            // Save returns the number of entities in the list, which is 1 here.
            Assert.Equal(1, new EntityList<DateTimePeriod> { model }.Save(true));
            Assert.Equal("12345678901", Column("MONTH", 20100103));
            Assert.Equal("WEEK_YEAR", DateTimePeriod.ColumnFields.WEEK_YEAR.Name);
        }
    }
}
