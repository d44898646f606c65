/*
 * Checks the first screen of the log-in page and how its panels, pivot, app bar and back key work
 * together, including the input checks made before anything is sent.
 */
using System.Windows;
using Xunit;

namespace syvinor.Tests
{
    public class LoginPageTests
    {
        [Fact]
        public void The_app_starts_on_the_login_page()
        {
            var phone = new PhoneSession();
            phone.WaitFor("Navigated: /MainPage.xaml?index=");
            var screen = phone.Show();
            // The start page shows the first of two pivots, the third-party buttons and an OK app
            // bar.
            Assert.Contains("Pivot main SelectedIndex=0 items=2", screen);
            Assert.Contains("ThirdBtnBig tudingbigbtn", screen);
            Assert.Contains("AppBar [0] OK", screen);
        }

        [Fact]
        public void The_login_panel_opens_the_register_pivot_swaps_the_bar_and_back_closes_the_panel()
        {
            var phone = new PhoneSession();
            phone.Run("tap tudingbigbtn");
            Assert.Equal(Visibility.Visible, phone.Host.Find("belrenorLogin").Visibility);
            Assert.Equal(Visibility.Collapsed, phone.Host.Find("NormalLogin").Visibility);

            // OK with both fields empty is refused with a message.
            phone.Run("appbar 0");
            phone.WaitFor("MessageBox: Username and password cannot be empty.");

            phone.Run("select main 1", "type txtEmail not-an-address", "appbar 0");
            phone.WaitFor("MessageBox: Please enter a valid email address.");

            // The first back closes the panel, and only a second back closes the app.
            phone.Run("select main 0", "back");
            Assert.Equal(Visibility.Visible, phone.Host.Find("NormalLogin").Visibility);
            Assert.Equal(Visibility.Collapsed, phone.Host.Find("belrenorLogin").Visibility);
            phone.Run("back");
            phone.WaitFor("Closed");
        }
    }
}
