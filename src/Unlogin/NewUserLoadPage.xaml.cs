/*
 * Shows a Panorama introduction for new users and sends them on to the home page. Press, move and
 * release handlers compare pointer positions with the press point. Dragging right on the first
 * item shows moveimage and turns off the Panorama's hit testing until release. Dragging left on
 * the third item navigates to the home page, and tapping image8 goes there directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

using System.Windows.Navigation;
using syvinor.Controls;
using Microsoft.Phone.Controls;

namespace syvinor.Unlogin
{
    public partial class NewUserLoadPage : PhoneApplicationPage
    {
        /// <summary>
        /// Reference point for the move handler; it is overwritten on every press.
        /// </summary>
        Point downPt = new Point();//按下左侧向下滑动锁定
        Point upPt = new Point();//左侧向上滑动解除锁定
        Point movePt = new Point();//移动左侧解除锁定

        public NewUserLoadPage()
        {
            InitializeComponent();
        }

        private void Panorama_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UIElement element = sender as UIElement;
            // Turns hit testing back on in case an earlier drag left it off.
            newPanorama.IsHitTestVisible = true;//right
            if (element != null)
                downPt = e.GetPosition(element);
        }

        private void Panorama_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            UIElement element = sender as UIElement;
            if (element != null)
            {
                upPt = e.GetPosition(element);
            }
            double moveValue = upPt.X - downPt.X;
            newPanorama.IsHitTestVisible = true;
            // Hides the image that was shown during a rightward drag on the first item.
            moveimage.Visibility = System.Windows.Visibility.Collapsed; ;//right
        }

        private void Panorama_MouseMove(object sender, MouseEventArgs e)
        {
            UIElement element = sender as UIElement;
            if (element != null)
            {
                movePt = e.GetPosition(element);
                // Example: pressing at X=100 and moving to X=130 gives 30, a rightward drag;
                // moving to X=70 gives -30, a leftward drag.
                if (movePt.X - downPt.X > 0)
                {
                    if (newPanorama.SelectedIndex == 0)
                    {
                        moveimage.Visibility = System.Windows.Visibility.Visible;//right
                        // Stays off until the release handler turns it back on.
                        newPanorama.IsHitTestVisible = false;//right
                    }
                }
                else if (movePt.X - downPt.X < 0)
                {
                    // Index 2 is the third Panorama item.
                    if (newPanorama.SelectedIndex == 2)
                    {
                        string uri = "/HomePage/HomePage.xaml";
                        NavigationService.Navigate(new Uri(uri, UriKind.Relative));
                    }
                }
            }
        }

        private void image5_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            int index = newPanorama.SelectedIndex;
            if (index < 3)
            {
                index++;
            }
        }


        private void image8_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            string uri = "/HomePage/HomePage.xaml";
            // Skips any remaining introduction items.
            NavigationService.Navigate(new Uri(uri, UriKind.Relative));
        }
    }
}
