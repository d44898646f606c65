// Stand-in for XNA's audio and media on the phone: the microphone delivers silent buffers while started,
// sound effects and the media player keep state only, and the media library saves pictures into PHONE_MEDIA_DIR.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework.Audio
{
    public enum MicrophoneState { Started, Stopped }
    public enum SoundState { Playing, Paused, Stopped }

    public sealed class Microphone
    {
        static readonly Microphone def = new Microphone();
        System.Windows.Threading.DispatcherTimer timer;
        int pending;

        public static Microphone Default { get { return def; } }
        public int SampleRate { get { return 16000; } }
        public MicrophoneState State { get; private set; } = MicrophoneState.Stopped;
        public event EventHandler<EventArgs> BufferReady;

        public int GetSampleSizeInBytes(TimeSpan duration) { return (int)(duration.TotalSeconds * SampleRate) * 2; }

        /// <summary>Starts delivering silent buffers, one a second of the phone's clock, through the dispatcher.</summary>
        public void Start()
        {
            State = MicrophoneState.Started;
            var period = TimeSpan.FromSeconds(1);
            timer = new System.Windows.Threading.DispatcherTimer { Interval = period };
            timer.Tick += (s, e) =>
            {
                pending += GetSampleSizeInBytes(period);
                BufferReady?.Invoke(this, EventArgs.Empty);
            };
            timer.Start();
        }

        public void Stop()
        {
            State = MicrophoneState.Stopped;
            timer?.Stop();
            timer = null;
        }

        /// <summary>For the host: an app that starts anew finds the microphone stopped, with no one listening.</summary>
        public static void Reset()
        {
            def.Stop();
            def.BufferReady = null;
            def.pending = 0;
        }

        public int GetData(byte[] buffer, int offset, int count)
        {
            int n = Math.Min(count, pending);
            pending -= n;
            Array.Clear(buffer, offset, n);
            return n;
        }
    }

    public class SoundEffectInstance : IDisposable
    {
        public SoundState State { get; private set; } = SoundState.Stopped;
        public bool IsLooped { get; set; }
        public void Play() { State = SoundState.Playing; }
        public void Stop() { State = SoundState.Stopped; }
        public void Resume() { State = SoundState.Playing; }
        public void Dispose() { }
    }

    /// <summary>
    /// FromStream never reads the stream here, so a file that XNA would reject as not PCM WAV gives
    /// no error.
    /// </summary>
    public class SoundEffect : IDisposable
    {
        /// <summary>A PCM WAV file; nothing of it is heard.</summary>
        public static SoundEffect FromStream(Stream stream) { return new SoundEffect(); }

        public SoundEffectInstance CreateInstance() { return new SoundEffectInstance(); }
        public void Dispose() { }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState { Stopped, Playing, Paused }

    public sealed class Song : IDisposable
    {
        Song(Uri uri) { Uri = uri; }
        public Uri Uri { get; }
        public static Song FromUri(string name, Uri uri) { return new Song(uri); }
        public void Dispose() { }
    }

    /// <summary>Keeps what it is told to play; nothing is heard. A song starts (State Playing) at the dispatcher's next
    /// turn, once the phone has opened it, as a song from a URI does.</summary>
    public static class MediaPlayer
    {
        static MediaState state = MediaState.Stopped;
        static Song starting;
        public static bool IsRepeating { get; set; }
        public static Song Current { get; private set; }
        public static MediaState State { get { return state; } }
        public static event EventHandler<EventArgs> MediaStateChanged;

        static void SetState(MediaState s)
        {
            if (state == s) return;
            state = s;
            MediaStateChanged?.Invoke(null, EventArgs.Empty);
        }

        public static void Play(Song song)
        {
            Current = starting = song;
            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => { if (starting == song) { starting = null; SetState(MediaState.Playing); } });
        }
        public static void Stop() { starting = null; SetState(MediaState.Stopped); }

        /// <summary>For the host: an app that starts anew finds the player stopped, with no one listening.</summary>
        public static void Reset()
        {
            MediaStateChanged = null;
            Current = starting = null;
            state = MediaState.Stopped;
        }
    }

    public sealed class Picture { }

    /// <summary>Saves pictures into the folder named by PHONE_MEDIA_DIR (a temp folder when unset).</summary>
    public class MediaLibrary : IDisposable
    {
        public static string Folder
        {
            get
            {
                var dir = WindowsPhone.Phone.Setting("PHONE_MEDIA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "syvinor-media");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public Picture SavePicture(string name, Stream source)
        {
            var path = Path.Combine(Folder, Path.GetFileName(name));
            using (var f = File.Create(path)) source.CopyTo(f);
            return new Picture();
        }

        public void Dispose() { }
    }
}
