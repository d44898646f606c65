/*
 * Wraps the application's isolated-storage settings. Writes are saved to storage at once, and
 * reads fall back to a given default when the key is absent.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.IO.IsolatedStorage;

namespace syvinor.Misc
{
    public static class AppSettingHelper
    {
        private static readonly IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

        public static void AddOrUpdateValue(string key, Object value)
        {
            bool valueChanged = false;

            // Save runs only when the key is new or the stored object compares unequal under != on
            // object; otherwise nothing is written.
            if (settings.Contains(key))
            {
                if (settings[key] != value)
                {
                    settings[key] = value;
                    valueChanged = true;
                }
            }
            else
            {
                settings.Add(key, value);
                valueChanged = true;
            }

            if (valueChanged)
            {
                Save();
            }
        }

        public static T GetValueOrDefault<T>(string key, T defaultValue)
        {
            T value;

            if (settings.Contains(key))
            {
                // The cast throws InvalidCastException when the stored value is not a T, for
                // example when reading an int that was saved as a string.
                value = (T)settings[key];
            }

            else
            {
                value = defaultValue;
            }
            return value;
        }

        private static void Save()
        {
            settings.Save();
        }
    }
}
