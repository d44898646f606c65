// Stand-in for the phone itself: where the stand-in shows things to the person (the host prints them),
// the answers the person gives to message boxes, and the settings that name pictures, folders and the location.
using System;
using System.Collections.Generic;
using System.Windows;

namespace WindowsPhone
{
    public static class Phone
    {
        /// <summary>What the phone shows: "MessageBox: ...", "Browser: ...", "Navigated: ...".</summary>
        public static Action<string> Output = s => Console.WriteLine(s);

        /// <summary>The person's next answers to message boxes; OK when none is queued.</summary>
        public static readonly Queue<MessageBoxResult> Answers = new Queue<MessageBoxResult>();

        public static void Show(string text) { Output?.Invoke(text); }

        /// <summary>Shows a message box and takes the person's next answer (OK unless one was queued).</summary>
        public static MessageBoxResult Ask(string caption, string text)
        {
            // Returns at once, where the phone's MessageBox.Show waits for the person.
            Show("MessageBox: " + (string.IsNullOrEmpty(caption) ? "" : caption + " | ") + text);
            return Answers.Count > 0 ? Answers.Dequeue() : MessageBoxResult.OK;
        }

        public static string Setting(string name) { return Environment.GetEnvironmentVariable(name); }
    }
}
