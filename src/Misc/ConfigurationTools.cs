/*
 * Shows styled Coding4Fun popups: a self-dismissing toast, a toast that navigates when tapped, and
 * a message prompt with OK or OK and Cancel buttons that reports the choice through a callback.
 * All three are static and build a new control on each call. The lazily created singleton Instance
 * holds no state of its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Resources;
using Microsoft.Phone.Shell;
using System.Runtime.Serialization.Json;
using System.IO.IsolatedStorage;
using Coding4Fun.Phone.Controls;
namespace syvinor.Misc
{
    class ConfigurationTools
    {
        /// <summary>
        /// Guards the lazy creation in Instance so that concurrent first reads still produce a
        /// single object.
        /// </summary>
        static object LockObj = new object();

        /// <summary>
        /// Creates the instance on the first read and returns the same one afterwards. The lock is
        /// taken on every read, not only the first.
        /// </summary>
        public static ConfigurationTools Instance
        {
            get
            {
                lock (LockObj)
                {
                    if (_configurationTools == null)
                    {
                        _configurationTools = new ConfigurationTools();
                    }
                    return _configurationTools;
                }
            }
        }
        private static ConfigurationTools _configurationTools = null;

        /// <summary>
        /// Private, so Instance is the only way to get an object.
        /// </summary>
        private ConfigurationTools()
        {
            
        
        }

        /// <summary>
        /// Toast that closes on its own timer. Each colour is built from two-digit hex strings
        /// parsed as bytes, with alpha first.
        /// </summary>
        public static void Toast(string content)
        {
            ToastPrompt toast = new ToastPrompt();
            toast.Message = content;
            toast.IsTimerEnabled = true;
            toast.Height = 70;
            toast.Margin = new Thickness(-10, -30, 0, 0);
            toast.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            toast.FontSize = 20;
            toast.Opacity = 0.8;
            toast.Background = new SolidColorBrush(Color.FromArgb(Convert.ToByte("FF", 16), Convert.ToByte("8E", 16), Convert.ToByte("CF", 16), Convert.ToByte("F5", 16)));
            toast.Show();
        }
        /// <summary>
        /// Same as the other toast but 10 pixels taller. A tap navigates rootFrame to url, which is
        /// parsed as a relative URI, so an absolute address throws when tapped.
        /// </summary>
        public static void Toast(string content, string url, PhoneApplicationFrame rootFrame)
        {
            ToastPrompt toast = new ToastPrompt();
            toast.Message = content;
            toast.IsTimerEnabled = true;
            toast.Height = 80;
            toast.Margin = new Thickness(-10,-30, 0, 0);
            toast.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            toast.FontSize = 20;
            toast.Opacity = 0.8;
            toast.Background = new SolidColorBrush(Color.FromArgb(Convert.ToByte("FF", 16), Convert.ToByte("8E", 16), Convert.ToByte("CF", 16), Convert.ToByte("F5", 16)));
            toast.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>((object sender, System.Windows.Input.GestureEventArgs e)=>
            {
                rootFrame.Navigate(new Uri(url, UriKind.Relative));
            });
            toast.Show();
        }

        /// <summary>
        /// Receives OK or Cancel depending on which button was pressed.
        /// </summary>
        public delegate void ExecAfterPrompt(MessageBoxResult mboxResult);
        
        /// <summary>
        /// Shortcut that shows the prompt with the OK button only.
        /// </summary>
        public static MessagePrompt MessageBox(string content, ExecAfterPrompt method)
        { 
             return  MessageBox(content, method, MessageBoxButton.OK); 
        }
        /// <summary>
        /// Every button calls method with its result before hiding the prompt. Only OKCancel adds
        /// the second button; any other value gives OK alone. The prompt is returned so the caller
        /// can hide it in code.
        /// </summary>
        public static MessagePrompt MessageBox(string content, ExecAfterPrompt method, MessageBoxButton btn)
        {
            MessagePrompt mp = new MessagePrompt();
            mp.Message = content;
            mp.Title="微领地提醒您";
            mp.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            mp.FontSize = 20;
            mp.Opacity = 0.8;
            mp.Margin = new Thickness(-10, -10, 0, 0);
            mp.BorderBrush = new SolidColorBrush(Color.FromArgb(Convert.ToByte("FF", 16), Convert.ToByte("1B", 16), Convert.ToByte("A1", 16), Convert.ToByte("E2", 16)));
            mp.Width = 500;
            mp.Background = new SolidColorBrush(Color.FromArgb(Convert.ToByte("FF", 16), Convert.ToByte("1B", 16), Convert.ToByte("A1", 16), Convert.ToByte("E2", 16)));
            // Cleared so that only the buttons added below appear.
            mp.ActionPopUpButtons.Clear();
            Button btnOK = new Button();
            btnOK.Content = "确定";
            btnOK.Width = 200;
            btnOK.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            btnOK.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

            btnOK.Click += new RoutedEventHandler((object sender, RoutedEventArgs e) =>
            {
                method(MessageBoxResult.OK);
                mp.Hide();
            });
            mp.ActionPopUpButtons.Add(btnOK);
            if (btn == MessageBoxButton.OKCancel)
            {
                Button btnCancel = new Button();
                btnCancel.Content = "取消";
                btnCancel.Width = 200;
                btnCancel.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                btnCancel.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                btnCancel.Click += new RoutedEventHandler((object sender, RoutedEventArgs e) =>
                {
                    method(MessageBoxResult.Cancel);
                    mp.Hide();
                });
                mp.ActionPopUpButtons.Add(btnCancel);
            }

            
            mp.Show();
            return mp;
        }
    }
}
