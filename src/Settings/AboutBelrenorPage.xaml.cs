/*
 * Shows the about page and picks its logo by the app's language flag, so the English setting gets
 * a separate logo file.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace syvinor.Settings
{
    public partial class AboutBelrenorPage : PhoneApplicationPage
    {
        public AboutBelrenorPage()
        {
            (Application.Current as App).Action_Chain += "AboutBelrenorPage;";
            InitializeComponent();
            if ((App.Current as App).isEnglish)
            {
                this.image1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/syvinor;component/Images/logoen.png", UriKind.RelativeOrAbsolute));
            }
            else
            {
                this.image1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/syvinor;component/Images/logo.png", UriKind.RelativeOrAbsolute));
            }
        }
    }
}
