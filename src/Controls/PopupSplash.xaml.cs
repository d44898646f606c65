/*
 * Shows a progress bar switched to indeterminate mode right after the XAML loads, so it animates
 * with no progress value.
 */
using System.Windows;
using System.Windows.Controls;

namespace syvinor.Controls
{
    public partial class PopupSplash : UserControl
    {
        public PopupSplash()
        {
            InitializeComponent();
            progressBar1.IsIndeterminate = true;
        }
    }
}
