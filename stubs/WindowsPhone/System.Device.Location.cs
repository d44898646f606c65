// Stand-in for the phone's location service: reports the position named by the setting PHONE_LOCATION ("lat,lon").
using System;
using System.Globalization;

namespace System.Device.Location
{
    public enum GeoPositionAccuracy { Default, High }
    public enum GeoPositionStatus { Ready, Initializing, NoData, Disabled }

    public class GeoCoordinate
    {
        public static readonly GeoCoordinate Unknown = new GeoCoordinate(double.NaN, double.NaN);
        public GeoCoordinate(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class GeoPosition<T>
    {
        public GeoPosition(T location) { Location = location; }
        public T Location { get; set; }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position) { Position = position; }
        public GeoPosition<T> Position { get; }
    }

    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status) { Status = status; }
        public GeoPositionStatus Status { get; }
    }

    public class GeoCoordinateWatcher : IDisposable
    {
        /// <summary>
        /// The accuracy is ignored here; the watcher always reports the PHONE_LOCATION setting
        /// instead.
        /// </summary>
        public GeoCoordinateWatcher(GeoPositionAccuracy desiredAccuracy) { }
        public double MovementThreshold { get; set; }
        public GeoPositionStatus Status { get; private set; } = GeoPositionStatus.NoData;
        public GeoPosition<GeoCoordinate> Position { get; private set; } = new GeoPosition<GeoCoordinate>(GeoCoordinate.Unknown);
        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;
        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;

        /// <summary>The position named by PHONE_LOCATION, or none.</summary>
        public static GeoCoordinate Configured
        {
            get
            {
                var s = WindowsPhone.Phone.Setting("PHONE_LOCATION");
                if (string.IsNullOrEmpty(s)) return null;
                var parts = s.Split(',');
                return new GeoCoordinate(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
            }
        }

        public void Start() { Start(false); }

        /// <summary>
        /// suppressPermissionPrompt is ignored, and the status and position events fire
        /// synchronously inside Start, whereas the phone's watcher raises them later as the
        /// location service responds.
        /// </summary>
        public void Start(bool suppressPermissionPrompt)
        {
            var here = Configured;
            Status = here == null ? GeoPositionStatus.NoData : GeoPositionStatus.Ready;
            StatusChanged?.Invoke(this, new GeoPositionStatusChangedEventArgs(Status));
            if (here == null) return;
            Position = new GeoPosition<GeoCoordinate>(here);
            PositionChanged?.Invoke(this, new GeoPositionChangedEventArgs<GeoCoordinate>(Position));
        }

        public void Stop()
        {
            Status = GeoPositionStatus.Disabled;
            StatusChanged?.Invoke(this, new GeoPositionStatusChangedEventArgs(Status));
        }

        public void Dispose() { }
    }
}
