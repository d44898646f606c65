/*
 * A date block whose three text fields are filled in one call to SetTextValue with the day, week
 * and year strings, shown as given.
 */
using System.Windows.Controls;

namespace syvinor.Controls
{
    /// <summary>
    /// 照片日历里一天的日期块：日，星期，年月
    /// </summary>
    public partial class TimeStackPanelControl : UserControl
    {
        public TimeStackPanelControl()
        {
            InitializeComponent();
        }

        public void SetTextValue(string day, string week, string year)
        {
            DayText.Text = day;
            WeekText.Text = week;
            YearText.Text = year;
        }
    }
}
