// Stand-in for the game's asset host (part of the server stand-in): serves the files under data/asset, plus the
// bundle patch list (AssetBundle/Android/patch.json) and the S3-style sound listing (Sound/soundlist.json), both
// computed from the files present (CRC-32, size, MD5 ETag, modification time).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        const string BundleDir = "AssetBundle/Android/", PatchPath = BundleDir + "patch.json", SoundDir = "Sound/", SoundListPath = SoundDir + "soundlist.json";

        public string AssetRoot => Path.Combine(DataPath, "asset");

        (int, string, byte[]) Asset(string path)
        {
            if (path == PatchPath) return Json(PatchList());
            if (path == SoundListPath) return Json(SoundList());
            var root = Path.GetFullPath(AssetRoot) + Path.DirectorySeparatorChar;
            var file = Path.GetFullPath(Path.Combine(root, path));
            if (!file.StartsWith(root, StringComparison.Ordinal) || !File.Exists(file)) return NotFound();
            return (200, "application/octet-stream", File.ReadAllBytes(file));
        }

        static (int, string, byte[]) Json(JObject o) => (200, "application/json", Encoding.UTF8.GetBytes(o.ToString(Formatting.None)));

        // Files under AssetRoot/dir, keyed by their path relative to AssetRoot ("Sound/BGM.acb"), the listings left out.
        IEnumerable<(string Key, FileInfo File)> Files(string dir)
        {
            var full = Path.Combine(AssetRoot, dir);
            if (!Directory.Exists(full)) return Enumerable.Empty<(string, FileInfo)>();
            return Directory.GetFiles(full, "*", SearchOption.AllDirectories)
                .Select(f => (Key: Path.GetRelativePath(AssetRoot, f).Replace('\\', '/'), File: new FileInfo(f)))
                .Where(f => f.Key != PatchPath && f.Key != SoundListPath)
                .OrderBy(f => f.Key, StringComparer.Ordinal);
        }

        // {"target":[{"key":"dir/file","value":"<crc>"}]}, read by AssetBundleManager through JsonUtility.
        JObject PatchList() => new JObject
        {
            ["target"] = new JArray(Files(BundleDir).Select(f => new JObject
            {
                ["key"] = f.Key.Substring(BundleDir.Length),
                ["value"] = Crc32(File.ReadAllBytes(f.File.FullName)).ToString(),
            }))
        };

        // {"Contents":[{Key, LastModified, ETag, StorageClass, Owner, Size}]}, read by S3Loader.
        JObject SoundList() => new JObject
        {
            ["Contents"] = new JArray(Files(SoundDir).Select(f => new JObject
            {
                ["Key"] = f.Key,
                ["LastModified"] = f.File.LastWriteTimeUtc.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"),
                ["ETag"] = "\"" + Convert.ToHexString(MD5.HashData(File.ReadAllBytes(f.File.FullName))).ToLowerInvariant() + "\"",
                ["StorageClass"] = "STANDARD",
                ["Owner"] = new JObject { ["DisplayName"] = "", ["ID"] = "" },
                ["Size"] = f.File.Length,
            }))
        };

        static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
            }
            return ~crc;
        }
    }
}
