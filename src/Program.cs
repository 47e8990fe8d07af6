/*
 * Fills the table with 5000 daily rows from the given date, then waits for a key.
 */
using System;

namespace DateTimePeriodTable
{
    internal class Program
    {
        static void Main(string[] args)
        {
            DateTimePeriod.GenerateTable(new DateTime(2010, 1, 1), 5000);
            Console.WriteLine("插入完成，请打开bin目录的数据库文件");
            Console.ReadKey();
        }
    }
}
