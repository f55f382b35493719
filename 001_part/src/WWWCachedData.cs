using UnityEngine;
using System.IO;

/// <summary>
/// Cache entries are files named by the hex of a stable hash of the URL. Two URLs with the
/// same hash share one file.
/// </summary>
public class WWWCachedData
{   // this class used by WWWProcessor to allow url fetches with cached results
    // if the URL is unavailable
    // to check the cache urls MUST always be unique, or you'll get an old result!
    private const string kCacheFilePrefix = "RRGC_";

    public static string CheckForCached(string url)
    {
        int hash = JALVANEXCrypt.StableHash(url);

        string directory = Application.persistentDataPath;
        string filename = kCacheFilePrefix + hash.ToString("X");
        string filePath = directory + "/" + filename;
        if (File.Exists(filePath))
        {
            using (StreamReader reader = new StreamReader(filePath))
            {
                string data = reader.ReadToEnd();
                // Content is wrapped with a hash in CacheData. If the check fails, the entry is
                // treated as missing.
                if (!JALVANEXCrypt.ValidateFileHash(ref data, true))
                {
                    Debug.LogError("Tampered cache");
                    return null;
                }
                return data;
            }
        }
        return null;
    }
    public static void CacheData(string url, string results)
    {
        int hash = JALVANEXCrypt.StableHash(url);

        string directory = Application.persistentDataPath;
        string filename = kCacheFilePrefix + hash.ToString("X");
        string filePath = directory + "/" + filename;
        // The hash is added on write so that CheckForCached can detect edited files.
        results = JALVANEXCrypt.AddFileHash(results, true);
        using (StreamWriter writer = new StreamWriter(filePath))
        {
            writer.Write(results);
        }
    }
    public static void DestroyData(string url)
    {
        int hash = JALVANEXCrypt.StableHash(url);
        DestroyData(hash);
    }
    public static void DestroyData(int hash)
    {
        string directory = Application.persistentDataPath;
        string filename = kCacheFilePrefix + hash.ToString("X");
        string filePath = directory + "/" + filename;
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
    }
}
