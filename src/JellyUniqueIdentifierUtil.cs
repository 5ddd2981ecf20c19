using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A stable identifier of this installation: made once, kept in a file under the persistent data
/// folder (in memory only when that folder cannot be written).
/// </summary>
public static class JellyUniqueIdentifierUtil
{
    private const string FILE_NAME = "device_id.txt";

    private static string _identifier;

    // The folder the identifier was read from: another saved-data folder is another device.
    private static string _identifierFolder;

    public static string GetUniqueIdentifier()
    {
        if (_identifier != null && _identifierFolder == Application.persistentDataPath)
        {
            return _identifier;
        }
        _identifierFolder = Application.persistentDataPath;
        string path = null;
        try
        {
            if (!string.IsNullOrEmpty(Application.persistentDataPath))
            {
                path = Path.Combine(Application.persistentDataPath, FILE_NAME);
                if (File.Exists(path))
                {
                    var stored = File.ReadAllText(path).Trim();
                    if (stored.Length > 0)
                    {
                        _identifier = stored;
                        return _identifier;
                    }
                }
            }
        }
        catch (Exception)
        {
            path = null;
        }
        _identifier = Guid.NewGuid().ToString("N");
        if (path != null)
        {
            try
            {
                File.WriteAllText(path, _identifier);
            }
            catch (Exception)
            {
            }
        }
        return _identifier;
    }

    /// <summary>
    /// No advertising identifier is available here: always empty.
    /// </summary>
    public static string GetAdvertiserId()
    {
        return string.Empty;
    }
}
