/*
 * Stores serialized objects as one ".dat" file per Guid key, in a folder named by the document
 * resource id under the plug-in settings directory. Save and SaveAsync map a key to a file path,
 * serialize the value with BinaryFormatter and write it, or delete the file when the value is
 * null. Load and LoadAsync read the file back and deserialize it, returning default when the file
 * is missing. ResetFolder must run before any save, because creating a file in a missing folder
 * fails and that failure is silently caught. Other helpers read SerializationInfo entries with
 * fallbacks, strip invalid filename characters and round-trip Guid arrays.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Rhino.UI;

static class DocumentResourceFiles
{
    static string ResourceFolderPath
    {
        get
        {
            // The path ends with a separator, so it already names a folder and can be combined
            // with a bare file name.
            string path = $"{RhinoTrim.RhinoTrim.SettingsDirectory}{Path.DirectorySeparatorChar}{RhinoTrimDocument.DocumentResourceId}{Path.DirectorySeparatorChar}";
            return path;
        }
    }

    static string GetFilePath(Guid key)
    {
        // The Guid's default hyphenated string form becomes the file name, so each key owns
        // exactly one file.
        var path = Path.Combine(ResourceFolderPath, $"{key}.dat");
        return path;
    }

    /// <summary>
    /// Deleting and then recreating leaves an empty folder, so files from an earlier session can't
    /// be loaded for this document.
    /// </summary>
    static internal void ResetFolder()
    {
        // Delete this document's resource folder in case its contents are out of date
        DeleteFolder();
        // Create this document's resource folder if it doesn't already exist
        Directory.CreateDirectory(ResourceFolderPath);
    }

    internal static void DeleteFolder()
    {
        if (Directory.Exists(ResourceFolderPath))
        {
            // The recursive flag removes all files and subfolders as well.
            Directory.Delete(ResourceFolderPath, true);
        }
    }

    static internal async Task<T> LoadAsync<T>(Guid key)
    {
        var path = GetFilePath(key);
        // A missing file yields default(T), null for reference types, rather than an error, which
        // matches Save deleting the file for a null value.
        if (File.Exists(path))
            return await Task.Run(() => ReadFile<T>(path, false));
        else
            return await Task.FromResult((T)default);
    }

    static internal T Load<T>(Guid key)
    {
        var path = GetFilePath(key);
        if (File.Exists(path))
            return ReadFile<T>(path, false);
        return default(T);
    }

    /// <summary>
    /// The value is written through WriteFile&lt;object&gt;, so T has no effect on the write.
    /// Because the method returns void, callers cannot await completion or observe its outcome.
    /// </summary>
    static internal async void SaveAsync<T>(Guid key, object value)
    {
        var path = GetFilePath(key);
        if (value == null)
        {
            await Task.Run(() =>
            {
                if (File.Exists(path))
                    File.Delete(path);
            });
        }
        else
            await Task.Run(() => WriteFile<object>(path, value, false));
    }

    /// <summary>
    /// A null value removes the file, so a later Load returns default. A non-null value is cast to
    /// T, which throws InvalidCastException if it is not a T.
    /// </summary>
    static internal void Save<T>(Guid key, object value)
    {
        var path = GetFilePath(key);
        if (value == null)
        {
            if (File.Exists(path))
                File.Delete(path);
        }
        else
            WriteFile((T)value, path);
    }

    static void WriteFile<T>(T value, string filepath)
    {
        WriteFile(filepath, value, false);
    }

    static internal void WriteFile<T>(string filepath, T o, bool showMessageBoxOnError)
    {
        try
        {
            var data = Serialize(o);
            // FileMode.Create truncates an existing file, so a shorter payload leaves no trailing
            // bytes from an older one.
            using (FileStream stream = new FileStream(filepath, FileMode.Create, FileAccess.Write))
            {
                stream.Write(data, 0, data.Length);
            }
        }
        catch (Exception)
        {
            // Serialization and IO failures are both swallowed here, so the caller gets no signal
            // unless the flag shows a dialog.
            if (showMessageBoxOnError)
                Dialogs.ShowMessage("Sorry but the data could not be saved to the file.", "File Save Error");
        }
    }

    static internal T ReadFile<T>(string filepath, bool showMessageBoxOnError)
    {
        try
        {
            byte[] binaryData = null;
            using (FileStream stream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
            {
                binaryData = new byte[stream.Length];
                var count = (int)stream.Length;
                var read = 0;
                // Stream.Read may return fewer bytes than requested, so the loop repeats until the
                // full length is read. A zero return stops early and leaves the remaining buffer
                // bytes zero.
                while (count > 0)
                {
                    var chunk = stream.Read(binaryData, read, count);
                    if (chunk == 0)
                        break;
                    read += chunk;
                    count -= chunk;
                }
            }
            if (binaryData == null)
                return default(T);
            return Deserialize<T>(binaryData);
        }
        catch (Exception)
        {
            // This also catches deserialization failures, such as a corrupt file or a failed cast
            // to T.
            if (showMessageBoxOnError)
                Dialogs.ShowMessage("Sorry but the user data could not be loaded.", "User Data Load Error");
            return default(T);
        }
    }

    static internal byte[] Serialize<T>(T obj)
    {
        BinaryFormatter bf = new BinaryFormatter();
        using (var ms = new MemoryStream())
        {
            bf.Serialize(ms, obj);
            return ms.ToArray();
        }
    }

    static internal T Deserialize<T>(byte[] arrBytes)
    {
        var bf = new BinaryFormatter();
        using (var memStream = new MemoryStream(arrBytes))
        {
            var obj = (T)bf.Deserialize(memStream);
            return obj;
        }
    }

    /// <summary>
    /// SerializationInfo.GetValue throws SerializationException when the key is absent, so a
    /// missing entry becomes default(T).
    /// </summary>
    static internal T GetValueOrDefault<T>(this SerializationInfo info, string key)
    {
        try
        {
            return (T)info.GetValue(key, typeof(T));
        }
        catch (SerializationException)
        {
            return default(T);
        }
    }

    /// <summary>
    /// With a fallback of 1, a missing "Count" entry returns 1 instead of 0.
    /// </summary>
    static internal T GetValueOrDefault<T>(this SerializationInfo info, string key, T defaultValue)
    {
        try
        {
            return (T)info.GetValue(key, typeof(T));
        }
        catch (SerializationException)
        {
            return defaultValue;
        }
    }

    static internal string SanitizeFileName(string fileName)
    {
        // Null or empty input returns null, not an empty string.
        if (string.IsNullOrEmpty(fileName))
            return null;
        var invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
        // Every invalid character is removed inside a regex character class, so "a/b" becomes
        // "ab". If every character is invalid, the result is empty.
        var r = new Regex($"[{Regex.Escape(invalidChars)}]");
        fileName = r.Replace(fileName, "");
        return fileName;
    }

    static internal Guid[] DeserializeGuids(byte[] data)
    {
        // The binder resolves only Guid[] and Guid. Any other type name in the stream throws
        // SerializationException.
        BinaryFormatter bf = new BinaryFormatter { Binder = new GuidArrayBinder() };
        using (var ms = new MemoryStream(data))
        {
            Guid[] dataAsStringArray = (Guid[])bf.Deserialize(ms);
            return dataAsStringArray;
        }
    }

    /// <summary>
    /// The output names only Guid[] and Guid, so DeserializeGuids accepts it.
    /// </summary>
    static internal byte[] SerializeGuids(Guid[] guidArray)
    {
        BinaryFormatter bf = new BinaryFormatter();
        using (var ms = new MemoryStream())
        {
            bf.Serialize(ms, guidArray);
            return ms.ToArray();
        }
    }

    sealed class GuidArrayBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(Guid[]).FullName)
                return typeof(Guid[]);
            if (typeName == typeof(Guid).FullName)
                return typeof(Guid);
            throw new SerializationException("Unexpected type in identifier data.");
        }
    }

}
