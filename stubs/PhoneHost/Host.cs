// The phone's part: starts syvinor.App on the stand-in phone, raises Launching, navigates to the manifest's start page,
// pumps the dispatcher, and carries out a person's typed commands, printing what the person would see.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WindowsPhone;

namespace PhoneHost
{
    public class Host
    {
        public syvinor.App App { get; private set; }
        public bool Closed { get; private set; }

        public PhoneApplicationFrame Frame { get { return App.RootFrame; } }
        public PhoneApplicationPage Page { get { return Frame.CurrentPage; } }

        /// <summary>Starts the app as the phone does: Launching, then the start page that the manifest names.</summary>
        public void Start()
        {
            Deployment.Current.Dispatcher.Attach();
            Popup.OpenPopups.Clear();
            IsolatedStorageSettings.Reset();
            Microsoft.Xna.Framework.Audio.Microphone.Reset();
            Microsoft.Xna.Framework.Media.MediaPlayer.Reset();
            Microsoft.Devices.Camera.Reset();
            App = new syvinor.App();
            PhoneApplicationService.Current.RaiseLaunching();
            Frame.Navigate(new Uri("/" + StartPage(), UriKind.Relative));
            Pump(0.3);
        }

        static string StartPage()
        {
            using (var s = typeof(syvinor.App).Assembly.GetManifestResourceStream("Properties/WMAppManifest.xml"))
            {
                var doc = XDocument.Load(s);
                return doc.Descendants("DefaultTask").First().Attribute("NavigationPage").Value;
            }
        }

        /// <summary>Empties the app's isolated store, as on a phone where the app was never run.</summary>
        public static void ClearStore()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (var d in store.GetDirectoryNames())
                    for (int tries = 0; store.DirectoryExists(d); tries++)      // a late download of the last start may still land in it
                        try
                        {
                            DeleteDirectory(store, d);
                        }
                        catch (IsolatedStorageException) when (tries < 10) { System.Threading.Thread.Sleep(50); }
                foreach (var f in store.GetFileNames()) store.DeleteFile(f);
            }
            IsolatedStorageSettings.Reset();
            ShellTile.Reset();
            Microsoft.Phone.Notification.HttpNotificationChannel.Reset();
        }

        static void DeleteDirectory(IsolatedStorageFile store, string dir)
        {
            foreach (var d in store.GetDirectoryNames(dir + "/*")) DeleteDirectory(store, dir + "/" + d);
            foreach (var f in store.GetFileNames(dir + "/*")) store.DeleteFile(dir + "/" + f);
            store.DeleteDirectory(dir);
        }

        public void Pump(double seconds) { Deployment.Current.Dispatcher.Pump(TimeSpan.FromSeconds(seconds)); }

        public bool WaitFor(Func<bool> condition, double seconds = 10)
        {
            return Deployment.Current.Dispatcher.PumpUntil(condition, TimeSpan.FromSeconds(seconds));
        }

        /// <summary>Carries out one command line; false for quit.</summary>
        public bool Run(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            Action act;
            try
            {
                act = Command(words, line);
            }
            catch (Exception e)
            {
                Phone.Show("Error: " + e.Message);
                return true;
            }
            if (act == null) return !Closed;
            try
            {
                act();
            }
            catch (Exception e)
            {
                // what the app's handlers throw reaches the app as on the phone
                Phone.Show("Unhandled: " + e);
                Application.Current?.RaiseUnhandledException(e);
            }
            Pump(0.3);
            return !Closed;
        }

        /// <summary>Finds what the command acts on (an error for the person if it is not there) and returns the act.</summary>
        Action Command(string[] words, string line)
        {
            switch (words[0])
            {
                case "show": return () => Phone.Show(Show());
                case "tap":
                    var target = words.Length >= 4 ? FindInList(words[1], int.Parse(words[2]), words[3])
                        : words.Length == 3 ? (FrameworkElement)((Panel)Find(words[1])).Children[int.Parse(words[2])] : Find(words[1]);
                    return () => Tap(target);
                case "type":
                    var box = Find(words[1]);
                    var text = line.Trim().Substring(line.Trim().IndexOf(words[1], 5) + words[1].Length).TrimStart();
                    return () => Type(box, text);
                case "hold":
                    var held = words.Length >= 3 ? HoldTarget(words[1], int.Parse(words[2])) : Find(words[1]);
                    return held.RaiseHold;
                case "pull":
                    var panel = Find(words[1]);
                    // A pull is only ever a completed manipulation with a fixed translation of 200
                    // down, and no ManipulationStarted or ManipulationDelta comes before it as it
                    // does for a finger on the phone.
                    return () => panel.RaiseManipulationCompleted(new System.Windows.Input.ManipulationCompletedEventArgs { TotalManipulation = { Translation = new Point(0, 200) } });
                case "scroll": var lazy = (LazyListBox.LazyListBox)Find(words[1]); return lazy.ScrollToEnd;
                case "drag": { var (l, on) = Gesture(words[1]); return () => l.RaiseDrag(on, Num(words[2]), Num(words[3])); }
                case "pinch": { var (l, on) = Gesture(words[1]); return () => l.RaisePinch(on, Num(words[2])); }
                // Sets IsChecked directly rather than through a tap, the way a finger toggles the
                // button on the phone.
                case "check": var toggle = (ToggleButton)Find(words[1]); return () => toggle.IsChecked = words[2] == "on";
                // Sets SelectedIndex directly rather than through a tap on the item, the way a
                // person selects on the phone.
                case "select": var list = (Selector)Find(words[1]); return () => list.SelectedIndex = int.Parse(words[2]);
                case "appbar": var button = (ApplicationBarMenuItem)Page.ApplicationBar.Buttons[int.Parse(words[1])]; return button.RaiseClick;
                case "menu": var item = (ApplicationBarMenuItem)Page.ApplicationBar.MenuItems[int.Parse(words[1])]; return item.RaiseClick;
                // On the phone, Back on the first page ends the app with Closing, which Close does
                // here when the frame does not handle the key.
                case "back": return () => { if (!Frame.PressBackKey()) Close(); };
                case "go": return () => Frame.Navigate(new Uri(words[1], UriKind.Relative));
                case "push":
                    var channel = Microsoft.Phone.Notification.HttpNotificationChannel.Opened ?? throw new InvalidOperationException("No push channel is open");
                    var raw = line.Trim().Substring(words[0].Length).TrimStart();
                    return () => channel.RaiseRawNotification(raw);
                case "answer": Phone.Answers.Enqueue(words[1] == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel); return null;
                case "wait": Pump(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); return null;
                case "quit": Close(); return null;
                default: throw new InvalidOperationException("Unknown command: " + words[0]);
            }
        }

        void Close()
        {
            PhoneApplicationService.Current.RaiseClosing();
            Closed = true;
            Phone.Show("Closed");
        }

        // ---- finding elements ----

        IEnumerable<DependencyObject> Roots()
        {
            if (Page != null) yield return Page;
            foreach (var p in Popup.OpenPopups.ToList()) yield return p;
        }

        /// <summary>An element by its x:Name, or by the name of a handler wired on it, or by the text it shows.</summary>
        public FrameworkElement Find(string name)
        {
            foreach (var root in Roots())
            {
                var found = (root as FrameworkElement)?.FindName(name) as FrameworkElement;
                if (found != null) return found;
            }
            foreach (var root in Roots())
            {
                var found = Descendants(root).OfType<FrameworkElement>().FirstOrDefault(e => Wired(e, name));
                if (found != null) return found;
            }
            foreach (var root in Roots())
            {
                var found = Descendants(root).OfType<FrameworkElement>().FirstOrDefault(e => (e as TextBlock)?.Text == name || (e as ContentControl)?.Content as string == name);
                if (found != null) return found;
            }
            throw new InvalidOperationException("No element " + name);
        }

        /// <summary>The toolkit gesture listener on the element or around it, and the element holding it.</summary>
        (GestureListener, UIElement) Gesture(string name)
        {
            var listener = GestureService.FindListener(Find(name), out var holder);
            return (listener ?? throw new InvalidOperationException("No gestures on " + name), holder);
        }

        static double Num(string s) { return double.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

        static bool Wired(object e, string handler)
        {
            return System.Windows.Xaml.XamlLoader.HandlerNames.TryGetValue(e, out var names) && names.Contains(handler);
        }

        public static IEnumerable<DependencyObject> Descendants(DependencyObject root)
        {
            if (root is Popup p && !p.IsOpen) yield break;
            int n = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < n; i++)
            {
                var c = VisualTreeHelper.GetChild(root, i);
                yield return c;
                foreach (var d in Descendants(c)) yield return d;
            }
        }

        /// <summary>Inside list item N: an element's x:Name, or the name of a handler wired on it.</summary>
        public FrameworkElement FindInList(string list, int index, string name)
        {
            var items = (ItemsControl)Find(list);
            var container = items.RealizedContainers[index];
            return Descendants(container).OfType<FrameworkElement>().FirstOrDefault(e => e.Name == name || Wired(e, name))
                ?? throw new InvalidOperationException("No element " + name + " in item " + index + " of " + list);
        }

        void TapInList(string list, int index, string name) { Tap(FindInList(list, index, name)); }

        /// <summary>Holds list item N where its template shows it (the root of the item's template).</summary>
        UIElement HoldTarget(string list, int index)
        {
            var container = ((ItemsControl)Find(list)).RealizedContainers[index];
            return (UIElement)Descendants(container).FirstOrDefault(d => VisualTreeHelper.GetParent(d) is ContentPresenter) ?? container;
        }

        /// <summary>A user control is tapped on its content, as a finger meets what it shows.</summary>
        static void Tap(UIElement e) { ((e as UserControl)?.Content ?? e).RaiseTap(); }

        /// <summary>Focuses the box, then types into whatever has the focus then (as the phone's keyboard does).</summary>
        void Type(FrameworkElement target, string text)
        {
            (target as Control)?.Focus();
            var focused = Control.Focused ?? target;
            // The whole text is set in one assignment, whereas the phone's keyboard enters it one
            // key at a time.
            if (focused is PasswordBox pb) pb.Password = text;
            else if (focused is TextBox tb) { tb.Text = text; tb.SelectionStart = tb.Text.Length; }
            else if (focused is DatePicker dp) dp.Value = DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture);   // the date picked on its page
            else throw new InvalidOperationException(target.Name + " takes no text");
        }

        // ---- showing ----

        public string Show()
        {
            var sb = new StringBuilder();
            sb.AppendLine("Page: " + Frame.CurrentSource);
            if (Page != null) Describe(Page, 1, sb);
            var bar = Page?.ApplicationBar;
            if (bar != null && bar.IsVisible)
            {
                int i = 0;
                foreach (IApplicationBarMenuItem b in bar.Buttons) sb.AppendLine("  AppBar [" + i++ + "] " + b.Text + (b.IsEnabled ? "" : " (disabled)"));
                i = 0;
                foreach (IApplicationBarMenuItem m in bar.MenuItems) sb.AppendLine("  Menu [" + i++ + "] " + m.Text + (m.IsEnabled ? "" : " (disabled)"));
            }
            foreach (var p in Popup.OpenPopups.Where(p => !Descendants(Page).Contains(p)).ToList())
            {
                sb.AppendLine("  Popup " + p.Name + " (open)");
                Describe(p, 2, sb);
            }
            return sb.ToString().TrimEnd();
        }

        static void Describe(DependencyObject e, int depth, StringBuilder sb)
        {
            int n = VisualTreeHelper.GetChildrenCount(e);
            for (int i = 0; i < n; i++)
            {
                var c = VisualTreeHelper.GetChild(e, i);
                var line = Line(c);
                bool collapsed = c is UIElement u && u.Visibility == Visibility.Collapsed;
                if (c is Popup p && !p.IsOpen) continue;
                int next = depth;
                if (line != null)
                {
                    sb.Append(new string(' ', depth * 2)).AppendLine(line);
                    next = depth + 1;
                }
                if (collapsed) continue;
                if (e is Selector pivot && (e is Pivot || e is Panorama) && i != pivot.SelectedIndex) continue;   // a person sees the selected item
                if (e is ItemsControl list && !(list is Pivot) && !(list is Panorama) && list.RealizedContainers.Contains(c))
                    sb.Append(new string(' ', depth * 2)).AppendLine("[" + i + "]");
                Describe(c, next + (e is ItemsControl && !(e is Pivot) && !(e is Panorama) ? 1 : 0), sb);
            }
        }

        /// <summary>One element: type, x:Name and what a person sees of it; null for unnamed layout.</summary>
        static string Line(DependencyObject o)
        {
            var e = o as FrameworkElement;
            if (e == null) return null;
            var parts = new List<string> { e.GetType().Name };
            if (!string.IsNullOrEmpty(e.Name)) parts.Add(e.Name);
            bool shows = !string.IsNullOrEmpty(e.Name);
            switch (e)
            {
                case TextBlock t: parts.Add("Text=\"" + t.Text + "\""); shows |= t.Text.Length > 0; break;
                case PasswordBox pb: parts.Add("Password=\"" + new string('*', pb.Password.Length) + "\""); break;
                case TextBox tb: parts.Add("Text=\"" + tb.Text + "\""); break;
                case Image img:
                    var bmp = img.Source as System.Windows.Media.Imaging.BitmapSource;
                    if (bmp != null && bmp.PixelWidth > 0) { parts.Add("Picture=" + bmp.PixelWidth + "x" + bmp.PixelHeight); shows = true; }
                    else if ((bmp as System.Windows.Media.Imaging.BitmapImage)?.UriSource != null) parts.Add("Source=" + ((System.Windows.Media.Imaging.BitmapImage)bmp).UriSource);
                    break;
            }
            if (e is ToggleButton tg) { parts.Add("IsChecked=" + tg.IsChecked); shows = true; }
            if (e is ContentControl cc && (cc.Content is string || cc.Content is ValueType)) { parts.Add("Content=\"" + cc.Content + "\""); shows = true; }
            if (e is PivotItem pi) { parts.Add("Header=\"" + pi.Header + "\""); shows = true; }
            if (e is PanoramaItem pa) { parts.Add("Header=\"" + pa.Header + "\""); shows = true; }
            if (e is Selector s) parts.Add("SelectedIndex=" + s.SelectedIndex);
            if (e is ItemsControl ic) { parts.Add("items=" + ic.RealizedContainers.Count); shows = true; }
            if (e is ButtonBase) shows = true;
            if (e is Popup pop) { parts.Add(pop.IsOpen ? "(open)" : "(closed)"); shows = true; }
            if (e is Microsoft.Phone.Controls.Maps.Map map) parts.Add(FormattableString.Invariant($"Center={map.Center.Latitude},{map.Center.Longitude} Zoom={map.ZoomLevel}"));
            if (e.Visibility == Visibility.Collapsed) parts.Add("(collapsed)");
            return shows ? string.Join(" ", parts) : null;
        }
    }
}
