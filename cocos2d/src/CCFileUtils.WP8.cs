/*
 * Routes file access by a path prefix: paths starting with "isostore:" go to the application's
 * isolated storage, which can be read and written, and every other path, with any
 * "titlecontainer:" tag and a leading backslash removed, is read-only content. For that content,
 * existence is checked through NSBundle and reads go through the XNA TitleContainer.
 * contentsAtPath and copyPath read through _readFileAsBinary, copyPath then writes through
 * _writeFileAsBinary, and both helpers open their streams through _getFileStreamForReading or
 * _getFileStreamForWriting. Writing anywhere but isolated storage yields a null stream, so such
 * copies report failure. One shared manager and one isolated store, both set up at type load,
 * serve all callers.
 */
using System;

public class NSFileManager : NSObject
{
    /// <summary>
    /// Created at type load and returned by defaultManager, so every caller shares this one
    /// manager.
    /// </summary>
    private static NSFileManager instance = new NSFileManager();
    [System.Diagnostics.DebuggerStepThrough]
    new public static NSFileManager defaultManager()
    {
        return instance;
    }

    /// <summary>
    /// Assigned once in the static constructor and used by every isostore: branch below.
    /// </summary>
    public static System.IO.IsolatedStorage.IsolatedStorageFile IsoStore { get; set; }
    static NSFileManager()
    {
        IsoStore = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication();
    }

    public bool fileExistsAtPath(string path)
    {
        // A null path counts as missing instead of throwing.
        if (path == null) return false;

        if (path.StartsWith("isostore:"))
        {
            // Replace strips every occurrence of the tag, not just the leading one;
            // "isostore:save.dat" becomes "save.dat".
            path = path.Replace("isostore:", "");
            return IsoStore.FileExists(path);
        }
        path = path.Replace("titlecontainer:", "");
        // Bundle paths are relative, so a leading backslash is dropped: "titlecontainer:\img.png"
        // becomes "img.png".
        if (path.StartsWith("\\"))
        {
            path = path.Substring(1);
        }
        return NSBundle.mainBundle().FileExists(path);
    }

    /// <summary>
    /// Deletes only isolated-storage files; other paths and any exception from the delete are
    /// ignored, and error is left as the caller passed it.
    /// </summary>
    public void removeItemAtPath(string path, ref NSError error)
    {
        try
        {
            if (path.StartsWith("isostore:"))
            {
                path = path.Replace("isostore:", "");
                IsoStore.DeleteFile(path);
                return;
            }
            // Don't support titlecontainer (read-only)
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Reads the whole source into memory, then writes it to toPath. error is null on success and a
    /// -1 domain error otherwise, which covers a missing source, a target outside isolated storage,
    /// and either step throwing.
    /// </summary>
    public bool copyPath(string fromPath, string toPath, out NSError error)
    {
        bool result = false;

        try
        {
            NSData data = contentsAtPath(fromPath);
            if (data != null)
            {
                if (_writeFileAsBinary(toPath, data.Bytes))
                    result = true;
            }
        }
        catch (Exception)
        {
        }

        if (result)
            error = null;
        else
            error = NSError.errorWithDomain("NSFileManager.copyPath failed", -1, null);

        return result;
    }

    public NSData contentsAtPath(string path)
    {
        byte[] data = _readFileAsBinary(path);
        if (data == null) return null;
        // The array was just read and its length matches, so NSData keeps this same array instead
        // of copying it.
        return (NSData)new NSData().initWithBytesNoCopy(data, data.Length);
    }

    #region XNA internals
    /// <summary>
    /// Returns null instead of throwing when the file cannot be opened; every caller here checks
    /// for null.
    /// </summary>
    public System.IO.Stream _getFileStreamForReading(string path)
    {
        try
        {
            System.IO.Stream fileStream = null;
            if (path.StartsWith("isostore:"))
            {
                path = path.Replace("isostore:", "");
                // FileMode.Open throws for a missing file, and the catch below turns that into
                // null.
                fileStream = IsoStore.OpenFile(path, System.IO.FileMode.Open);
            }
            else
            {
                path = path.Replace("titlecontainer:", "");
                if (path.StartsWith("\\"))
                {
                    path = path.Substring(1);
                }
                fileStream = Microsoft.Xna.Framework.TitleContainer.OpenStream(path);
            }
            return fileStream;
        }
        catch (Exception)
        {
        }
        return null;
    }

    /// <summary>
    /// Only isolated storage is writable; FileMode.Create truncates an existing file or makes a new
    /// one.
    /// </summary>
    public System.IO.Stream _getFileStreamForWriting(string path)
    {
        try
        {
            System.IO.Stream fileStream = null;

            if (path.StartsWith("isostore:"))
            {
                path = path.Replace("isostore:", "");
                fileStream = IsoStore.OpenFile(path, System.IO.FileMode.Create);
            }
            else
            {
                return null;
            }

            return fileStream;
        }
        catch (Exception)
        {
        }
        return null;
    }

    internal byte[] _readFileAsBinary(string path)
    {
        byte[] data;

        // using accepts a null stream, so the early return inside the block needs no extra
        // handling.
        using (System.IO.Stream fileStream = _getFileStreamForReading(path))
        {
            if (fileStream == null) return null;

            var reader = new System.IO.BinaryReader(fileStream);

            // The stream length is cast to int so the whole file is read in one call.
            data = reader.ReadBytes((int)fileStream.Length);
        }
        return data;
    }

    internal bool _writeFileAsBinary(string path, byte[] data)
    {
        // Returns false when the target is not writable, for example any path without the
        // isostore: prefix.
        using (System.IO.Stream fileStream = _getFileStreamForWriting(path))
        {
            if (fileStream == null) return false;

            var writer = new System.IO.BinaryWriter(fileStream);

            writer.Write(data);
        }
        return true;
    }

    /// <summary>
    /// Decodes the file as UTF-8 text; the finally disposes the stream whether reading succeeds or
    /// throws.
    /// </summary>
    public string _readFileAsString(string path)
    {
        System.IO.Stream fileStream = _getFileStreamForReading(path);
        try
        {
            if (fileStream == null) return null;

            System.IO.TextReader reader = new System.IO.StreamReader(fileStream, System.Text.Encoding.UTF8);

            return reader.ReadToEnd();
        }
        finally
        {
            if (fileStream != null) ((IDisposable)fileStream).Dispose();
        }
    }
    #endregion XNA internals
}
