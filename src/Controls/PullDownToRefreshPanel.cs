/*
 * Asks its owner for a refresh when a drag on it ends at least PullThreshold away vertically,
 * unless IsRefreshing is set. The constructor hooks ManipulationCompleted, whose handler checks
 * both conditions and raises RefreshRequested. Nothing here sets or clears IsRefreshing, so the
 * owner has to.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ReorderListBoxDemo
{
    /// <summary>
    /// 列表上方（或下方）的下拉刷新面板：手指把它拉过一段距离再松开，就请求刷新；正在刷新时不再请求
    /// </summary>
    public class PullDownToRefreshPanel : Control
    {
        //拉过这个距离松手才算下拉
        private const double PullThreshold = 100;

        public PullDownToRefreshPanel()
        {
            this.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(PullDownToRefreshPanel_ManipulationCompleted);
        }

        /// <summary>
        /// 是否正在刷新
        /// </summary>
        public bool IsRefreshing { get; set; }

        /// <summary>
        /// 下拉松手时请求刷新
        /// </summary>
        public event EventHandler RefreshRequested;

        private void PullDownToRefreshPanel_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Abs counts a drag up or down alike: a total Y of -130 passes, while 99.5 returns
            // without raising.
            if (IsRefreshing || Math.Abs(e.TotalManipulation.Translation.Y) < PullThreshold)
            {
                return;
            }
            EventHandler handler = RefreshRequested;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
