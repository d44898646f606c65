// Stand-in for XNA's audio and media on the phone: the microphone delivers silent buffers while started,
// sound effects and the media player keep state only, and the media library saves pictures into PHONE_MEDIA_DIR.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework
{
    public static class FrameworkDispatcher
    {
        public static void Update() { }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    public enum MicrophoneState { Started, Stopped }
    public enum AudioChannels { Mono = 1, Stereo = 2 }
    public enum SoundState { Playing, Paused, Stopped }

    public sealed class Microphone
    {
        static readonly Microphone def = new Microphone();
        Timer timer;
        int pending;

        public static Microphone Default { get { return def; } }
        public static IList<Microphone> All { get { return new[] { def }; } }
        public string Name { get { return "Microphone"; } }
        public int SampleRate { get { return 16000; } }
        public TimeSpan BufferDuration { get; set; } = TimeSpan.FromSeconds(1);
        public MicrophoneState State { get; private set; } = MicrophoneState.Stopped;
        public event EventHandler<EventArgs> BufferReady;

        public int GetSampleSizeInBytes(TimeSpan duration) { return (int)(duration.TotalSeconds * SampleRate) * 2; }
        public TimeSpan GetSampleDuration(int sizeInBytes) { return TimeSpan.FromSeconds(sizeInBytes / 2.0 / SampleRate); }

        /// <summary>Starts delivering silent buffers, one each BufferDuration, through the dispatcher.</summary>
        public void Start()
        {
            State = MicrophoneState.Started;
            var period = BufferDuration <= TimeSpan.Zero ? TimeSpan.FromSeconds(1) : BufferDuration;
            timer = new Timer(_ =>
            {
                Interlocked.Add(ref pending, GetSampleSizeInBytes(period));
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => BufferReady?.Invoke(this, EventArgs.Empty));
            }, null, period, period);
        }

        public void Stop()
        {
            State = MicrophoneState.Stopped;
            timer?.Dispose();
            timer = null;
        }

        /// <summary>For the host: an app that starts anew finds the microphone stopped, with no one listening.</summary>
        public static void Reset()
        {
            def.Stop();
            def.BufferReady = null;
            Interlocked.Exchange(ref def.pending, 0);
        }

        public int GetData(byte[] buffer) { return GetData(buffer, 0, buffer.Length); }

        public int GetData(byte[] buffer, int offset, int count)
        {
            int n = Math.Min(count, Interlocked.CompareExchange(ref pending, 0, 0));
            Interlocked.Add(ref pending, -n);
            Array.Clear(buffer, offset, n);
            return n;
        }
    }

    public class SoundEffectInstance : IDisposable
    {
        public SoundState State { get; private set; } = SoundState.Stopped;
        public float Volume { get; set; } = 1;
        public bool IsLooped { get; set; }
        public void Play() { State = SoundState.Playing; }
        public void Stop() { State = SoundState.Stopped; }
        public void Pause() { State = SoundState.Paused; }
        public void Resume() { State = SoundState.Playing; }
        public void Dispose() { }
    }

    public class SoundEffect : IDisposable
    {
        public SoundEffect(byte[] buffer, int sampleRate, AudioChannels channels)
        {
            Duration = TimeSpan.FromSeconds(buffer.Length / 2.0 / sampleRate / (int)channels);
        }
        SoundEffect(TimeSpan duration) { Duration = duration; }
        public TimeSpan Duration { get; }

        /// <summary>A PCM WAV file: its length is read from the header (rate, channels, bits) and the data size.</summary>
        public static SoundEffect FromStream(Stream stream)
        {
            var r = new BinaryReader(stream);
            r.ReadBytes(22);
            int channels = r.ReadInt16(), rate = r.ReadInt32();
            r.ReadBytes(6);
            int bits = r.ReadInt16();
            r.ReadBytes(4);
            return new SoundEffect(TimeSpan.FromSeconds(r.ReadInt32() / (double)(rate * channels * bits / 8)));
        }

        public bool Play() { return true; }
        public SoundEffectInstance CreateInstance() { return new SoundEffectInstance(); }
        public void Dispose() { }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState { Stopped, Playing, Paused }

    public sealed class Song : IDisposable
    {
        Song(string name, Uri uri) { Name = name; Uri = uri; }
        public string Name { get; }
        public Uri Uri { get; }
        public TimeSpan Duration { get { return TimeSpan.Zero; } }
        public static Song FromUri(string name, Uri uri) { return new Song(name, uri); }
        public void Dispose() { }
    }

    /// <summary>Keeps what it is told to play; nothing is heard. A song starts (State Playing) at the dispatcher's next
    /// turn, once the phone has opened it, as a song from a URI does.</summary>
    public static class MediaPlayer
    {
        static MediaState state = MediaState.Stopped;
        static Song starting;
        public static bool IsRepeating { get; set; }
        public static float Volume { get; set; } = 1;
        public static bool GameHasControl { get { return true; } }
        public static Song Current { get; private set; }
        public static MediaState State { get { return state; } }
        public static TimeSpan PlayPosition { get { return TimeSpan.Zero; } }
        public static event EventHandler<EventArgs> MediaStateChanged;
        public static event EventHandler<EventArgs> ActiveSongChanged;

        static void SetState(MediaState s)
        {
            if (state == s) return;
            state = s;
            MediaStateChanged?.Invoke(null, EventArgs.Empty);
        }

        public static void Play(Song song)
        {
            Current = starting = song;
            ActiveSongChanged?.Invoke(null, EventArgs.Empty);
            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => { if (starting == song) { starting = null; SetState(MediaState.Playing); } });
        }
        public static void Stop() { starting = null; SetState(MediaState.Stopped); }
        public static void Pause() { SetState(MediaState.Paused); }
        public static void Resume() { SetState(MediaState.Playing); }
    }

    public sealed class Picture
    {
        internal Picture(string path) { Name = Path.GetFileName(path); this.path = path; }
        readonly string path;
        public string Name { get; }
        public Stream GetImage() { return File.OpenRead(path); }
        public Stream GetThumbnail() { return File.OpenRead(path); }
    }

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
            return new Picture(path);
        }

        public Picture SavePicture(string name, byte[] buffer) { return SavePicture(name, new MemoryStream(buffer)); }

        public Picture SavePictureToCameraRoll(string name, Stream source) { return SavePicture(name, source); }

        public void Dispose() { }
    }
}
