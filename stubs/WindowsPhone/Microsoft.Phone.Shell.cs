// Stand-in for Microsoft.Phone.Shell: the application bar, system tray, tiles and the application service's life-cycle events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace Microsoft.Phone.Shell
{
    public interface IApplicationBarMenuItem
    {
        bool IsEnabled { get; set; }
        string Text { get; set; }
    }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        IList Buttons { get; }
        IList MenuItems { get; }
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar : DependencyObject, IApplicationBar
    {
        public bool IsVisible { get; set; } = true;
        public bool IsMenuEnabled { get; set; } = true;
        public IList Buttons { get; } = new ArrayList();
        public IList MenuItems { get; } = new ArrayList();
    }

    public class ApplicationBarMenuItem : DependencyObject, IApplicationBarMenuItem
    {
        public ApplicationBarMenuItem() { }
        public bool IsEnabled { get; set; } = true;
        public string Text { get; set; }
        public event EventHandler Click;

        /// <summary>A person taps the item.</summary>
        public void RaiseClick() { if (IsEnabled) Click?.Invoke(this, EventArgs.Empty); }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public ApplicationBarIconButton() { }
        public ApplicationBarIconButton(Uri iconUri) { IconUri = iconUri; }
        public Uri IconUri { get; set; }
    }

    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));
        public static bool IsVisible { get; set; } = true;
        public static void SetIsVisible(DependencyObject element, bool value) { element.SetValue(IsVisibleProperty, value); IsVisible = value; }
        public static bool GetIsVisible(DependencyObject element) { return (bool)element.GetValue(IsVisibleProperty); }
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public int? Count { get; set; }
        public Uri BackgroundImage { get; set; }
    }

    /// <summary>The app's tiles: one active (the app's own), and those it pins.</summary>
    public class ShellTile
    {
        static readonly List<ShellTile> tiles = new List<ShellTile>();
        static ShellTile() { Reset(); }

        /// <summary>A phone where the app was never pinned: only its own tile.</summary>
        public static void Reset()
        {
            tiles.Clear();
            tiles.Add(new ShellTile { NavigationUri = new Uri("/", UriKind.Relative) });
        }

        public Uri NavigationUri { get; private set; }
        public static IEnumerable<ShellTile> ActiveTiles { get { return tiles; } }
        /// <summary>
        /// Does nothing here. On the phone it changes the tile's title, count and background
        /// picture.
        /// </summary>
        public void Update(ShellTileData data) { }
        public void Delete() { tiles.Remove(this); }
        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            // Adds a tile even when one with the same NavigationUri exists. On the phone Create
            // throws InvalidOperationException in that case.
            tiles.Add(new ShellTile { NavigationUri = navigationUri });
            WindowsPhone.Phone.Show("Tile: " + navigationUri);
        }
    }

    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }

    /// <summary>The application's life-cycle events, which the host raises, and the state kept across deactivation.</summary>
    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }
        public static PhoneApplicationService Current { get; private set; }
        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        /// <summary>
        /// Only Launching and Closing can be raised here. Activated and Deactivated, which the
        /// phone raises when the app is resumed or sent to the background, never fire.
        /// </summary>
        public void RaiseLaunching() { Launching?.Invoke(this, new LaunchingEventArgs()); }
        public void RaiseClosing() { Closing?.Invoke(this, new ClosingEventArgs()); }
    }
}
