// Stand-in for the PullDownToRefreshPanel of the ReorderListBox sample (namespace ReorderListBoxDemo) that the app's
// lists sit between: a person's pull on the panel (a tap in the host) raises RefreshRequested; IsRefreshing is held.
using System;
using System.Windows.Controls;

namespace ReorderListBoxDemo
{
    public class PullDownToRefreshPanel : Control
    {
        public bool IsRefreshing { get; set; }
        public event EventHandler RefreshRequested;

        protected override void OnTapped()
        {
            RefreshRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
