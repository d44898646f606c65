/*
 * Stores objects as JSON files in the application's isolated storage, using the key as the file
 * name. SaveObject writes a file, GetObject reads it back with the same T, and DeleteObject
 * removes it.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;

namespace syvinor
{
    /// <summary>
    /// 以JSON保存对象到独立存储
    /// </summary>
    public static class IsolatedStorageHelper
    {
        public static T GetObject<T>(string key)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // A missing key gives default(T): null for classes, and zero or false for value
                // types.
                if (!store.FileExists(key))
                {
                    return default(T);
                }
                using (IsolatedStorageFileStream stream = store.OpenFile(key, FileMode.Open, FileAccess.Read))
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                    // A file written for a different type, or a damaged one, throws from
                    // ReadObject rather than returning default.
                    return (T)serializer.ReadObject(stream);
                }
            }
        }

        public static void SaveObject<T>(string key, T obj)
        {
            // CreateFile replaces any existing file with that key, so each save overwrites the old
            // object.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (IsolatedStorageFileStream stream = store.CreateFile(key))
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                serializer.WriteObject(stream, obj);
            }
        }

        public static void DeleteObject(string key)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Deleting a key that was never saved does nothing.
                if (store.FileExists(key))
                {
                    store.DeleteFile(key);
                }
            }
        }
    }
}
