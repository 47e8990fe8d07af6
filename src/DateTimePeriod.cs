/*
 * Maps rows of the DateTimePeriod table to entities with twelve calendar columns, and fills that
 * table with one row per day. Each column has a private field and a virtual property whose setter
 * stores the value only when OnPropertyChanging allows it, then calls OnPropertyChanged. The
 * string indexer reaches the same fields by column name. ColumnFields and ColumnNames expose the
 * column metadata and names as static members. GenerateTable walks forward from a start date,
 * derives every column from that date (the week number via GetWeekOfYear), collects the entities
 * in a list and saves them together at the end.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using XCode;
using XCode.Configuration;
using XCode.DataAccessLayer;

namespace DateTimePeriodTable
{
    /// <summary>时间日期表</summary>
    [Serializable]
    [DataObject]
    [Description("时间日期表")]
    [BindTable("DateTimePeriod", Description = "时间日期表", ConnName = "time", DbType = DatabaseType.Oracle)]
    public class DateTimePeriod : Entity<DateTimePeriod>, IDateTimePeriod
    {
        #region 属性构建
        #region 对象操作增删改
        /// <summary>
        /// Skips base validation entirely when no property is dirty, so an unchanged entity passes
        /// without checks; otherwise it defers to the base Valid with the same isNew flag.
        /// </summary>
        public override void Valid(Boolean isNew)
        {
            // 如果没有脏数据，则不需要进行任何处理
            if (!base.HasDirty) return;

            base.Valid(isNew);
        }
        #endregion

        #region 字段信息
        /// <summary>
        /// Backing fields hold the column values. The properties write them only through the
        /// OnPropertyChanging/OnPropertyChanged pair, while the indexer setter assigns them
        /// directly.
        /// </summary>
        private DateTime _STAT_DATE;
        /// <summary>统计日期</summary>
        [DisplayName("统计日期")]
        [Description("统计日期")]
        [DataObjectField(false, false, true, 7)]
        [BindColumn(1, "STAT_DATE", "统计日期", null, "DATE", 0, 0, false)]
        public virtual DateTime STAT_DATE
        {
            get { return _STAT_DATE; }
            // The value is stored only if OnPropertyChanging returns true; a false result keeps
            // the old value and raises no OnPropertyChanged. Every property setter below follows
            // the same pattern.
            set { if (OnPropertyChanging("STAT_DATE", value)) { _STAT_DATE = value; OnPropertyChanged("STAT_DATE"); } }
        }

        /// <summary>
        /// GenerateTable fills this with the date as an eight-digit number, e.g. 20100101.
        /// </summary>
        private Int32 _DATES;
        /// <summary>日期键</summary>
        [DisplayName("日期键")]
        [Description("日期键")]
        [DataObjectField(false, false, true, 22)]
        [BindColumn(2, "DATES", "日期键", null, "NUMBER", 8, 0, false)]
        public virtual Int32 DATES
        {
            get { return _DATES; }
            set { if (OnPropertyChanging("DATES", value)) { _DATES = value; OnPropertyChanged("DATES"); } }
        }

        /// <summary>
        /// GenerateTable fills this with year and month as six digits, e.g. 201001.
        /// </summary>
        private Int32 _YEAR_MONTH;
        /// <summary>年份月份数</summary>
        [DisplayName("年份月份数")]
        [Description("年份月份数")]
        [DataObjectField(false, false, true, 22)]
        [BindColumn(3, "YEAR_MONTH", "年份月份数", null, "NUMBER", 6, 0, false)]
        public virtual Int32 YEAR_MONTH
        {
            get { return _YEAR_MONTH; }
            set { if (OnPropertyChanging("YEAR_MONTH", value)) { _YEAR_MONTH = value; OnPropertyChanged("YEAR_MONTH"); } }
        }

        private Int16 _YEAR;
        /// <summary>年份</summary>
        [DisplayName("年份")]
        [Description("年份")]
        [DataObjectField(false, false, true, 22)]
        [BindColumn(4, "YEAR", "年份", null, "NUMBER", 4, 0, false)]
        public virtual Int16 YEAR
        {
            get { return _YEAR; }
            set { if (OnPropertyChanging("YEAR", value)) { _YEAR = value; OnPropertyChanged("YEAR"); } }
        }

        private Int16 _QUARTER;
        /// <summary>季度数</summary>
        [DisplayName("季度数")]
        [Description("季度数")]
        [DataObjectField(false, false, true, 22)]
        [BindColumn(5, "QUARTER", "季度数", null, "NUMBER", 2, 0, false)]
        public virtual Int16 QUARTER
        {
            get { return _QUARTER; }
            set { if (OnPropertyChanging("QUARTER", value)) { _QUARTER = value; OnPropertyChanged("QUARTER"); } }
        }

        /// <summary>
        /// GenerateTable writes the month number followed by 月, e.g. 1月.
        /// </summary>
        private String _MONTH;
        /// <summary>月份</summary>
        [DisplayName("月份")]
        [Description("月份")]
        [DataObjectField(false, false, true, 10)]
        [BindColumn(6, "MONTH", "月份", null, "VARCHAR2(10)", 0, 0, false)]
        public virtual String MONTH
        {
            get { return _MONTH; }
            set { if (OnPropertyChanging("MONTH", value)) { _MONTH = value; OnPropertyChanged("MONTH"); } }
        }

        /// <summary>
        /// Holds a weekday name taken from the weekDays array in GenerateTable, indexed by
        /// DayOfWeek.
        /// </summary>
        private String _WEEK;
        /// <summary>星期</summary>
        [DisplayName("星期")]
        [Description("星期")]
        [DataObjectField(false, false, true, 10)]
        [BindColumn(7, "WEEK", "星期", null, "VARCHAR2(10)", 0, 0, false)]
        public virtual String WEEK
        {
            get { return _WEEK; }
            set { if (OnPropertyChanging("WEEK", value)) { _WEEK = value; OnPropertyChanged("WEEK"); } }
        }

        private Int16 _DAYS_MONTH;
        /// <summary>月度第N天</summary>
        [DisplayName("月度第N天")]
        [Description("月度第N天")]
        [DataObjectField(false, false, true, 22)]
        [BindColumn(8, "DAYS_MONTH", "月度第N天", null, "NUMBER", 2, 0, false)]
        public virtual Int16 DAYS_MONTH
        {
            get { return _DAYS_MONTH; }
            set { if (OnPropertyChanging("DAYS_MONTH", value)) { _DAYS_MONTH = value; OnPropertyChanged("DAYS_MONTH"); } }
        }

        /// <summary>
        /// GenerateTable counts this from Monday = 1 through Sunday = 7.
        /// </summary>
        private Int16 _DAYS_WEED;
        /// <summary>星期第N天</summary>
        [DisplayName("星期第N天")]
        [Description("星期第N天")]
        [DataObjectField(false, false, true, 22)]
        [BindColumn(9, "DAYS_WEED", "星期第N天", null, "NUMBER", 2, 0, false)]
        public virtual Int16 DAYS_WEED
        {
            get { return _DAYS_WEED; }
            set { if (OnPropertyChanging("DAYS_WEED", value)) { _DAYS_WEED = value; OnPropertyChanged("DAYS_WEED"); } }
        }

        private Int16 _DAYS_YEAR;
        /// <summary>年度第N天</summary>
        [DisplayName("年度第N天")]
        [Description("年度第N天")]
        [DataObjectField(false, false, true, 22)]
        [BindColumn(10, "DAYS_YEAR", "年度第N天", null, "NUMBER", 3, 0, false)]
        public virtual Int16 DAYS_YEAR
        {
            get { return _DAYS_YEAR; }
            set { if (OnPropertyChanging("DAYS_YEAR", value)) { _DAYS_YEAR = value; OnPropertyChanged("DAYS_YEAR"); } }
        }

        private Int16 _MONTH_YEAR;
        /// <summary>年度第N月</summary>
        [DisplayName("年度第N月")]
        [Description("年度第N月")]
        [DataObjectField(false, false, true, 22)]
        [BindColumn(11, "MONTH_YEAR", "年度第N月", null, "NUMBER", 2, 0, false)]
        public virtual Int16 MONTH_YEAR
        {
            get { return _MONTH_YEAR; }
            set { if (OnPropertyChanging("MONTH_YEAR", value)) { _MONTH_YEAR = value; OnPropertyChanged("MONTH_YEAR"); } }
        }

        /// <summary>
        /// Comes from GetWeekOfYear and ranges from 1 up to 54.
        /// </summary>
        private Int16 _WEEK_YEAR;
        /// <summary>年度第N周</summary>
        [DisplayName("年度第N周")]
        [Description("年度第N周")]
        [DataObjectField(false, false, true, 22)]
        [BindColumn(12, "WEEK_YEAR", "年度第N周", null, "NUMBER", 2, 0, false)]
        public virtual Int16 WEEK_YEAR
        {
            get { return _WEEK_YEAR; }
            set { if (OnPropertyChanging("WEEK_YEAR", value)) { _WEEK_YEAR = value; OnPropertyChanged("WEEK_YEAR"); } }
        }
        #endregion

        #region 获取/设置 字段值
        /// <summary>获取/设置 字段值</summary>
        /// <param name="name">字段名</param>
        /// <returns></returns>
        public override Object this[String name]
        {
            get
            {
                // Known column names return the backing field boxed, and any other name goes to
                // the base indexer. The string switch is case-sensitive, so names must match
                // exactly.
                switch (name)
                {
                    case "STAT_DATE": return _STAT_DATE;
                    case "DATES": return _DATES;
                    case "YEAR_MONTH": return _YEAR_MONTH;
                    case "YEAR": return _YEAR;
                    case "QUARTER": return _QUARTER;
                    case "MONTH": return _MONTH;
                    case "WEEK": return _WEEK;
                    case "DAYS_MONTH": return _DAYS_MONTH;
                    case "DAYS_WEED": return _DAYS_WEED;
                    case "DAYS_YEAR": return _DAYS_YEAR;
                    case "MONTH_YEAR": return _MONTH_YEAR;
                    case "WEEK_YEAR": return _WEEK_YEAR;
                    default: return base[name];
                }
            }
            set
            {
                // Converts the incoming object to the column's type with Convert and stores it
                // straight into the backing field, bypassing the property setters and their change
                // callbacks. A non-numeric string, or a number outside Int16 range for the short
                // columns, makes Convert throw; null becomes 0 for the numeric columns.
                switch (name)
                {
                    case "STAT_DATE": _STAT_DATE = Convert.ToDateTime(value); break;
                    case "DATES": _DATES = Convert.ToInt32(value); break;
                    case "YEAR_MONTH": _YEAR_MONTH = Convert.ToInt32(value); break;
                    case "YEAR": _YEAR = Convert.ToInt16(value); break;
                    case "QUARTER": _QUARTER = Convert.ToInt16(value); break;
                    case "MONTH": _MONTH = Convert.ToString(value); break;
                    case "WEEK": _WEEK = Convert.ToString(value); break;
                    case "DAYS_MONTH": _DAYS_MONTH = Convert.ToInt16(value); break;
                    case "DAYS_WEED": _DAYS_WEED = Convert.ToInt16(value); break;
                    case "DAYS_YEAR": _DAYS_YEAR = Convert.ToInt16(value); break;
                    case "MONTH_YEAR": _MONTH_YEAR = Convert.ToInt16(value); break;
                    case "WEEK_YEAR": _WEEK_YEAR = Convert.ToInt16(value); break;
                    default: base[name] = value; break;
                }
            }
        }
        #endregion

        #region 字段名
        /// <summary>取得时间日期表字段信息的快捷方式</summary>
        public class ColumnFields
        {
            ///<summary>统计日期</summary>
            public static readonly Field STAT_DATE = FindByName("STAT_DATE");

            ///<summary>日期键</summary>
            public static readonly Field DATES = FindByName("DATES");

            ///<summary>年份月份数</summary>
            public static readonly Field YEAR_MONTH = FindByName("YEAR_MONTH");

            ///<summary>年份</summary>
            public static readonly Field YEAR = FindByName("YEAR");

            ///<summary>季度数</summary>
            public static readonly Field QUARTER = FindByName("QUARTER");

            ///<summary>月份</summary>
            public static readonly Field MONTH = FindByName("MONTH");

            ///<summary>星期</summary>
            public static readonly Field WEEK = FindByName("WEEK");

            ///<summary>月度第N天</summary>
            public static readonly Field DAYS_MONTH = FindByName("DAYS_MONTH");

            ///<summary>星期第N天</summary>
            public static readonly Field DAYS_WEED = FindByName("DAYS_WEED");

            ///<summary>年度第N天</summary>
            public static readonly Field DAYS_YEAR = FindByName("DAYS_YEAR");

            ///<summary>年度第N月</summary>
            public static readonly Field MONTH_YEAR = FindByName("MONTH_YEAR");

            ///<summary>年度第N周</summary>
            public static readonly Field WEEK_YEAR = FindByName("WEEK_YEAR");

            /// <summary>
            /// Resolves a column's Field from the entity's table metadata. The static readonly
            /// fields above call it once each, when ColumnFields is first initialized.
            /// </summary>
            static Field FindByName(String name) { return Meta.Table.FindByName(name); }
        }

        /// <summary>取得时间日期表字段名称的快捷方式</summary>
        class ColumnNames
        {
            ///<summary>统计日期</summary>
            public const String STAT_DATE = "STAT_DATE";

            ///<summary>日期键</summary>
            public const String DATES = "DATES";

            ///<summary>年份月份数</summary>
            public const String YEAR_MONTH = "YEAR_MONTH";

            ///<summary>年份</summary>
            public const String YEAR = "YEAR";

            ///<summary>季度数</summary>
            public const String QUARTER = "QUARTER";

            ///<summary>月份</summary>
            public const String MONTH = "MONTH";

            ///<summary>星期</summary>
            public const String WEEK = "WEEK";

            ///<summary>月度第N天</summary>
            public const String DAYS_MONTH = "DAYS_MONTH";

            ///<summary>星期第N天</summary>
            public const String DAYS_WEED = "DAYS_WEED";

            ///<summary>年度第N天</summary>
            public const String DAYS_YEAR = "DAYS_YEAR";

            ///<summary>年度第N月</summary>
            public const String MONTH_YEAR = "MONTH_YEAR";

            ///<summary>年度第N周</summary>
            public const String WEEK_YEAR = "WEEK_YEAR";
        }
        #endregion

        #region 生成静态表
        /// <summary>
        /// 生成静态表
        /// </summary>
        /// <param name="date">开始日期</param>
        /// <param name="days">天数</param>
        public static void GenerateTable(DateTime date,int days)
        {
            // i counts the rows produced: the loop makes exactly days rows, one per consecutive
            // date, and none if days is zero or negative.
            int i = 0;
            // Indexed by the numeric DayOfWeek value, where Sunday is 0, so the array must start
            // with Sunday.
            string[] weekDays = { "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };
            // Rows accumulate in memory and are written only once, after the loop.
            EntityList<DateTimePeriod> list = new EntityList<DateTimePeriod>();
            while (i < days)
            {
                DateTimePeriod model = new DateTimePeriod();                
                // STAT_DATE keeps the date exactly as passed, including any time of day; the other
                // columns use only its date parts.
                model.STAT_DATE = date;
                // Trace for 2010-01-01: DATES = 20100101, YEAR_MONTH = 201001, YEAR = 2010, MONTH
                // = 1月.
                model.DATES = Convert.ToInt32(date.ToString("yyyyMMdd"));
                model.YEAR_MONTH = Convert.ToInt32(date.ToString("yyyyMM"));
                model.YEAR =(short)date.Year;
                model.MONTH = date.Month + "月";
                // DayOfWeek runs from Sunday = 0 to Saturday = 6; a Friday gives 5 and the WEEK
                // name at index 5.
                int weekDayNumber = Convert.ToInt32(model.STAT_DATE.DayOfWeek);
                model.WEEK = weekDays[weekDayNumber];//星期                
                // Dividing by 3.1 and rounding up maps months 1–3 to 1, 4–6 to 2, 7–9 to 3 and
                // 10–12 to 4. Month 3 gives ceil(0.97) = 1, month 4 gives ceil(1.29) = 2, and
                // month 12 gives ceil(3.87) = 4.
                model.QUARTER = (short)Math.Ceiling(date.Month / 3.1);
                model.DAYS_MONTH = (short)date.Day;
                model.DAYS_YEAR = (short)date.DayOfYear;
                // Shifts Sunday from 0 to 7, so the week is counted Monday = 1 through Sunday = 7.
                model.DAYS_WEED = (short)(weekDayNumber == 0 ? 7 : weekDayNumber);
                model.MONTH_YEAR = (short)date.Month;
                // Week numbers count Sunday-started weeks, with the partial week holding January 1
                // as week 1.
                model.WEEK_YEAR = (short)GetWeekOfYear(date);

                list.Add(model);
                i++;
                // AddDays rolls over into the next month and year by itself, so the loop needs no
                // calendar logic. It throws if the date passes DateTime.MaxValue.
                date = date.AddDays(1);
            }
            // Persists every collected row in one call after the loop, so nothing is written if
            // building the rows throws.
            list.Save(true);
        }

        /// <summary>  
        /// 获取某日期在当年的周数
        /// </summary>  
        /// <param name="date">日期</param>  
        /// <returns>年度第N周，从1开始</returns>  
        private static int GetWeekOfYear(DateTime date)
        {
            // day is the number of days in the first week, from January 1 through the first
            // Saturday: 7 minus January 1's DayOfWeek. In 2010 January 1 is a Friday (5), so day =
            // 2.
            int day = 7 - Convert.ToInt32(DateTime.Parse(date.Year+"-1-1").DayOfWeek);
            // Days after that first partial week are grouped in sevens, and the result is shifted
            // by one. For 2010: January 2 gives ceil(0/7) + 1 = 1, January 3 gives ceil(1/7) + 1 =
            // 2, and January 10 gives ceil(8/7) + 1 = 3. January 1 gives ceil(-1/7) = 0, so it is
            // also week 1. A leap year starting on Saturday reaches ceil(365/7) + 1 = 54 on its
            // last day.
            return Convert.ToInt32(Math.Ceiling((date.DayOfYear - day) / 7.0)) + 1;
          
        }
        #endregion
    }
        #endregion
}
