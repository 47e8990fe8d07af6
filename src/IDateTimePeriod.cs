using System;
using System.Xml.Serialization;

namespace DateTimePeriodTable
{
    /// <summary>时间日期表接口</summary>
    public interface IDateTimePeriod
    {
        #region 统计日期
        /// <summary>统计日期</summary>
        DateTime STAT_DATE { get; set; }
        #endregion

        #region 日期键
        /// <summary>日期键</summary>
        Int32 DATES { get; set; }
        #endregion

        #region 年份月份数
        /// <summary>年份月份数</summary>
        Int32 YEAR_MONTH { get; set; }
        #endregion

        #region 年份
        /// <summary>年份</summary>
        Int16 YEAR { get; set; }
        #endregion

        #region 季度数
        /// <summary>季度数</summary>
        Int16 QUARTER { get; set; }
        #endregion

        #region 月份
        /// <summary>月份</summary>
        String MONTH { get; set; }
        #endregion

        #region 星期
        /// <summary>星期</summary>
        String WEEK { get; set; }
        #endregion

        #region 月度第N天
        /// <summary>月度第N天</summary>
        Int16 DAYS_MONTH { get; set; }
        #endregion

        #region 星期第N天
        /// <summary>星期第N天</summary>
        Int16 DAYS_WEED { get; set; }
        #endregion

        #region 年度第N天
        /// <summary>年度第N天</summary>
        Int16 DAYS_YEAR { get; set; }
        #endregion

        #region 年度第N月
        /// <summary>年度第N月</summary>
        Int16 MONTH_YEAR { get; set; }
        #endregion

        #region 年度第N周
        /// <summary>年度第N周</summary>
        Int16 WEEK_YEAR { get; set; }
        #endregion

        #region 字段名
        /// <summary>取得字段</summary>
        /// <param name="name">字段名</param>
        /// <returns></returns>
        Object this[string name] { get; set; }
        #endregion
    }
}
