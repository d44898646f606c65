/*
 * Loads a terms page into the embedded browser, picking the English or Chinese version by the
 * app-wide language flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace syvinor
{
    public partial class ArticalPage : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        public ArticalPage()
        {
            InitializeComponent();
            Uri uri;
            // The flag is read once at construction, so later changes to it don't reload this
            // page.
            if (((App)Application.Current).isEnglish)
            {
                uri = new Uri("http://wap.example/termsforclient.php?comefrom=WP&lan=en-us", UriKind.Absolute);
            }
            else
            {
                uri = new Uri("http://wap.example/termsforclient.php?comefrom=WP&lan=zh-chs", UriKind.Absolute);
            }
               
            // Works only after InitializeComponent has created webBrowser1.
            webBrowser1.Source = uri;
        }
        
    }
}
