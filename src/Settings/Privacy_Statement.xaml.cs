/*
 * Privacy statement page with no code-behind logic beyond loading its XAML components.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace syvinor.Settings
{
    public partial class Privacy_Statement : PhoneApplicationPage
    {
        public Privacy_Statement()
        {
            InitializeComponent();
        }
    }
}
