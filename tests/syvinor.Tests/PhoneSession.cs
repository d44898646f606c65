using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using PhoneHost;
using WindowsPhone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace syvinor.Tests
{
    /// <summary>
    /// A person's session on the stand-in phone: the app started with a fresh isolated store, against the
    /// server replacement started in-process once per run (reached through the proxy setting, as on the phone).
    /// </summary>
    public class PhoneSession
    {
        /// <summary>
        /// Created on first use and shared by every session and test of the run.
        /// </summary>
        static BelrenorServer.Server server;

        /// <summary>This run's own isolated store (the phone's storage), apart from any other run on the machine.</summary>
        static PhoneSession()
        {
            // Set in the static constructor, so the variable holds before the first session
            // creates its Host.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "syvinor-tests-" + Environment.ProcessId));
        }
        public readonly List<string> Output = new List<string>();
        public readonly Host Host = new Host();

        public static BelrenorServer.Server Server
        {
            get
            {
                if (server == null)
                {
                    server = new BelrenorServer.Server();
                    int port = server.Start();
                    // Every web request of the app goes through this proxy, so the app's own
                    // server addresses reach the in-process server.
                    WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
                }
                return server;
            }
        }

        /// <summary>Starts the app; with keepStore the isolated store of the last start is kept (the app starts again).</summary>
        public PhoneSession(bool keepStore = false)
        {
            // Touching Server starts it, and sets the proxy, before the app sends anything.
            Server.ToString();
            if (!keepStore) Host.ClearStore();
            // Answers and Output on Phone are shared by all sessions: a new session clears the
            // answers and takes over the output, so an older session's lines stop growing.
            Phone.Answers.Clear();
            // Lines may come from other threads; Lines() copies under the same lock.
            Phone.Output = s => { lock (Output) Output.Add(s); };
            Host.Start();
        }

        /// <summary>A new start that logs in on the login page with the user name and password (the home page follows).</summary>
        public static PhoneSession LoggedIn(string user = "demo@belrenor.example", string password = "demo123")
        {
            return new PhoneSession().Run("tap tudingbigbtn", "type txtUserName " + user, "type txtPassword " + password, "appbar 0");
        }

        public PhoneSession Run(params string[] commands)
        {
            foreach (var c in commands) Host.Run(c);
            return this;
        }

        /// <summary>Pumps until no request is under way, then once more, as a page may show the answer on the next round.</summary>
        public PhoneSession Answered()
        {
            Assert.True(Host.WaitFor(() => !Host.App.netWork.timer.IsEnabled));
            Host.Pump(0.3);
            return this;
        }

        /// <summary>Pumps until a printed line holds the text; fails the test after the time is up.</summary>
        public string WaitFor(string text, double seconds = 10)
        {
            string found = null;
            // found is set inside the condition, so the matching line is at hand once the wait
            // ends.
            Host.WaitFor(() => (found = Lines().FirstOrDefault(l => l.Contains(text))) != null, seconds);
            Assert.True(found != null, "No line with \"" + text + "\" in:\n" + string.Join("\n", Lines()));
            return found;
        }

        public string[] Lines() { lock (Output) return Output.ToArray(); }

        public string Show() { return Host.Show(); }
    }
}
