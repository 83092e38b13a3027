// Stand-in for BestHTTP's cache service (BestHTTP.Caching), which is not available here: the cache is
// the "HTTPCache" folder under the persistent data path; clearing and maintenance run on a worker
// thread. Responses are not stored in it, since nothing reads them back.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP.Caching
{
    public class HTTPCacheMaintananceParams
    {
        public TimeSpan DeleteOlder { get; }
        public ulong MaxCacheSize { get; }

        public HTTPCacheMaintananceParams(TimeSpan deleteOlder, ulong maxCacheSize)
        {
            DeleteOlder = deleteOlder;
            MaxCacheSize = maxCacheSize;
        }
    }

    public static class HTTPCacheService
    {
        private static volatile bool inClearThread, inMaintainenceThread;

        public static bool InClearThread => inClearThread;

        private static string CacheFolder => Path.Combine(Application.persistentDataPath, "HTTPCache");

        public static void BeginClear()
        {
            if (inClearThread) return;
            inClearThread = true;
            var folder = CacheFolder;
            Task.Run(() =>
            {
                try
                {
                    if (Directory.Exists(folder)) Directory.Delete(folder, true);
                    Directory.CreateDirectory(folder);
                }
                catch (Exception e) { Debug.LogException(e); }
                finally { inClearThread = false; }
            });
        }

        // Deletes entries older than DeleteOlder, then the oldest ones until the folder fits MaxCacheSize.
        public static void BeginMaintainence(HTTPCacheMaintananceParams maintananceParam)
        {
            if (maintananceParam == null || inClearThread || inMaintainenceThread) return;
            inMaintainenceThread = true;
            var folder = CacheFolder;
            Task.Run(() =>
            {
                try
                {
                    Directory.CreateDirectory(folder);
                    var files = new DirectoryInfo(folder).GetFiles("*", SearchOption.AllDirectories).OrderBy(f => f.LastWriteTimeUtc).ToList();
                    var limit = DateTime.UtcNow - maintananceParam.DeleteOlder;
                    ulong size = (ulong)files.Sum(f => f.Length);
                    foreach (var file in files)
                    {
                        if (file.LastWriteTimeUtc >= limit && size <= maintananceParam.MaxCacheSize) break;
                        size -= (ulong)file.Length;
                        file.Delete();
                    }
                }
                catch (Exception e) { Debug.LogException(e); }
                finally { inMaintainenceThread = false; }
            });
        }
    }
}
