// Stand-in for Microsoft.Phone.Controls: the frame, pages, pivots, panoramas and the web browser control.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34 }

    public class OrientationChangedEventArgs : EventArgs { public PageOrientation Orientation { get; set; } }

    public class PhoneApplicationFrame : ContentControl
    {
        readonly List<JournalEntry> backStack = new List<JournalEntry>();
        readonly NavigationService service;

        public PhoneApplicationFrame() { service = new NavigationService(this); }

        public event NavigatedEventHandler Navigated;
        public event NavigatingCancelEventHandler Navigating;
        public event NavigationFailedEventHandler NavigationFailed;

        public Uri CurrentSource { get; private set; }
        public bool CanGoBack { get { return backStack.Count > 0; } }
        public PhoneApplicationPage CurrentPage { get { return Content as PhoneApplicationPage; } }

        /// <summary>Navigates on the dispatcher, as the phone does.</summary>
        public bool Navigate(Uri source)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => NavigateNow(source, NavigationMode.New));
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("No entry in the back stack.");
            Deployment.Current.Dispatcher.BeginInvoke(() => NavigateNow(backStack[backStack.Count - 1].Source, NavigationMode.Back));
        }

        public JournalEntry RemoveBackEntry()
        {
            if (backStack.Count == 0) return null;
            var e = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            return e;
        }

        void NavigateNow(Uri uri, NavigationMode mode)
        {
            var navigating = new NavigatingCancelEventArgs(uri);
            Navigating?.Invoke(this, navigating);
            if (navigating.Cancel) return;
            var current = CurrentPage;
            if (current != null)
            {
                current.CallOnNavigatingFrom(navigating);
                if (navigating.Cancel) return;
            }

            PhoneApplicationPage page;
            if (mode == NavigationMode.Back)
            {
                page = backStack[backStack.Count - 1].Page;
                backStack.RemoveAt(backStack.Count - 1);
            }
            else
            {
                var type = System.Windows.Xaml.XamlLoader.FindPageClass(uri);
                if (type == null)
                {
                    NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
                    WindowsPhone.Phone.Show("NavigationFailed: " + uri);
                    return;
                }
                page = (PhoneApplicationPage)Activator.CreateInstance(type);
            }

            var args = new NavigationEventArgs(uri);
            if (current != null)
            {
                current.CallOnNavigatedFrom(new NavigationEventArgs(uri));
                if (mode == NavigationMode.New) backStack.Add(new JournalEntry(CurrentSource, current));
                current.RaiseUnloaded();
            }
            page.Attach(this, service, uri);
            Content = page;
            CurrentSource = uri;
            WindowsPhone.Phone.Show("Navigated: " + uri);
            Navigated?.Invoke(this, args);
            page.CallOnNavigatedTo(args);
            page.RaiseLoaded();
        }

        /// <summary>The phone's back key: BackKeyPress (cancelable), then back, or the app closes.</summary>
        public bool PressBackKey()
        {
            var page = CurrentPage;
            var e = new CancelEventArgs();
            page?.CallOnBackKeyPress(e);
            if (e.Cancel) return true;
            if (CanGoBack) { GoBack(); return true; }
            return false;
        }
    }

    public class PhoneApplicationPage : UserControl
    {
        public static readonly DependencyProperty ApplicationBarProperty = DependencyProperty.Register("ApplicationBar", typeof(IApplicationBar), typeof(PhoneApplicationPage), null);

        public NavigationService NavigationService { get; private set; }
        public NavigationContext NavigationContext { get; private set; }
        public IApplicationBar ApplicationBar { get { return (IApplicationBar)GetValue(ApplicationBarProperty); } set { SetValue(ApplicationBarProperty, value); } }
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public PageOrientation Orientation { get; set; }

        public event EventHandler<CancelEventArgs> BackKeyPress;

        /// <summary>A page navigated back to keeps its NavigationContext, as on the phone.</summary>
        internal void Attach(PhoneApplicationFrame frame, NavigationService service, Uri uri)
        {
            NavigationService = service;
            NavigationContext = NavigationContext ?? new NavigationContext(ParseQuery(uri));
        }

        static IDictionary<string, string> ParseQuery(Uri uri)
        {
            var q = new Dictionary<string, string>();
            var s = uri.OriginalString;
            int i = s.IndexOf('?');
            if (i < 0) return q;
            foreach (var pair in s.Substring(i + 1).Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                var key = eq < 0 ? pair : pair.Substring(0, eq);
                q[Uri.UnescapeDataString(key)] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return q;
        }

        internal void CallOnNavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void CallOnNavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
        internal void CallOnNavigatingFrom(NavigatingCancelEventArgs e) { OnNavigatingFrom(e); }
        internal void CallOnBackKeyPress(CancelEventArgs e) { OnBackKeyPress(e); }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        protected virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }
        protected virtual void OnBackKeyPress(CancelEventArgs e) { BackKeyPress?.Invoke(this, e); }
        /// <summary>
        /// Empty and never called in this stub, so a page never sees its orientation change. On the
        /// phone it is called when the page's orientation changes.
        /// </summary>
        protected virtual void OnOrientationChanged(OrientationChangedEventArgs e) { }
    }

    /// <summary>A pivot: its items are PivotItems, one selected at a time.</summary>
    public class Pivot : Selector
    {
        public object Title { get; set; }
        bool announced;

        /// <summary>Loaded, the phone's pivot raises SelectionChanged for the item it shows first, unless one was raised already.</summary>
        public Pivot()
        {
            Loaded += (s, e) => { if (!announced && SelectedItem != null) OnSelectionChanged(new SelectionChangedEventArgs(new[] { SelectedItem })); };
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            announced = true;
            base.OnSelectionChanged(e);
        }

        internal override void OnItemsRealized()
        {
            base.OnItemsRealized();
            SelectInitially();
        }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class Panorama : Selector
    {
        public object Title { get; set; }
        public System.Windows.Media.Brush Background { get; set; }

        internal override void OnItemsRealized()
        {
            base.OnItemsRealized();
            SelectInitially();
        }
    }

    public class PanoramaItem : ContentControl
    {
        public object Header { get; set; }
        public Orientation Orientation { get; set; }
    }

    /// <summary>Shows no page: keeps and prints the address it is sent to, and raises LoadCompleted.</summary>
    public class WebBrowser : Control
    {
        public Uri Source { get { return source; } set { Navigate(value); } }
        Uri source;
        public bool IsScriptEnabled { get; set; }
        public event System.Windows.Navigation.LoadCompletedEventHandler LoadCompleted;

        public void Navigate(Uri uri)
        {
            source = uri;
            WindowsPhone.Phone.Show("Browser: " + uri);
            // Raised at once, inside Navigate, with nothing loaded. The phone's browser raises
            // LoadCompleted later, after the page has loaded.
            LoadCompleted?.Invoke(this, new NavigationEventArgs(uri));
        }
    }
}

namespace System.Windows.Navigation
{
    public delegate void LoadCompletedEventHandler(object sender, NavigationEventArgs e);
}
