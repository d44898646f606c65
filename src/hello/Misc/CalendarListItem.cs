/*
 * Holds the day, year and week strings of one day in the photo calendar.
 */
using System;

namespace hello.Misc
{
    /// <summary>
    /// 个人主页照片日历中的一天
    /// </summary>
    public class CalendarListItem
    {
        public String Day { get; set; }
        public String Year { get; set; }
        public String Week { get; set; }
    }
}
