// Stand-in for Live2D Cubism (Core, Framework.Json, Rendering), which is not available here: a plain stand-in with no renderer;
// a model3.json is read through the caller's loader and ToModel() builds a GameObject holding the moc bytes and textures it names.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using Live2D.Cubism.Core;
using Live2D.Cubism.Rendering;

namespace Live2D.Cubism.Core
{
    public class CubismModel : MonoBehaviour
    {
        public byte[] MocBytes { get; internal set; }
        public Texture2D[] Textures { get; internal set; }
    }
}

namespace Live2D.Cubism.Rendering
{
    public enum CubismSortingMode
    {
        BackToFrontZ,
        FrontToBackZ,
        BackToFrontOrder,
        FrontToBackOrder,
    }

    public class CubismRenderController : MonoBehaviour
    {
        public CubismSortingMode SortingMode { get; set; }
    }
}

namespace Live2D.Cubism.Framework.Json
{
    public sealed class CubismModel3Json
    {
        public delegate object LoadAssetAtPathHandler(Type assetType, string assetPath);

        public string AssetPath { get; private set; }
        public int Version { get; private set; }
        public string Moc { get; private set; }
        public string[] Textures { get; private set; }

        LoadAssetAtPathHandler _loader;

        /// <summary>
        /// Only Version and the Moc and Textures entries of FileReferences are read; the SDK's
        /// class also parses physics, pose, expressions, motions, groups and the other file
        /// references.
        /// </summary>
        public static CubismModel3Json LoadAtPath(string assetPath, LoadAssetAtPathHandler loadAssetAtPath)
        {
            var text = loadAssetAtPath(typeof(string), assetPath) as string;
            if (string.IsNullOrEmpty(text)) return null;

            var json = new CubismModel3Json { AssetPath = assetPath, _loader = loadAssetAtPath };
            using (var doc = JsonDocument.Parse(text))
            {
                var root = doc.RootElement;
                JsonElement e;
                if (root.TryGetProperty("Version", out e) && e.ValueKind == JsonValueKind.Number) json.Version = e.GetInt32();
                var textures = new List<string>();
                JsonElement refs;
                if (root.TryGetProperty("FileReferences", out refs) && refs.ValueKind == JsonValueKind.Object)
                {
                    if (refs.TryGetProperty("Moc", out e)) json.Moc = e.GetString();
                    if (refs.TryGetProperty("Textures", out e) && e.ValueKind == JsonValueKind.Array)
                        foreach (var t in e.EnumerateArray()) textures.Add(t.GetString());
                }
                json.Textures = textures.ToArray();
            }
            return json;
        }

        string Resolve(string relative)
        {
            var dir = string.IsNullOrEmpty(AssetPath) ? null : System.IO.Path.GetDirectoryName(AssetPath);
            return string.IsNullOrEmpty(dir) ? relative : dir.Replace('\\', '/') + "/" + relative;
        }

        /// <summary>
        /// Unlike the SDK's ToModel, which builds parameters, parts and drawable renderers from the
        /// moc, this stub keeps only the raw moc bytes and textures and adds an empty Drawables
        /// child.
        /// </summary>
        public CubismModel ToModel()
        {
            var moc = _loader(typeof(byte[]), Resolve(Moc)) as byte[];
            var textures = new Texture2D[Textures.Length];
            for (int i = 0; i < Textures.Length; i++)
                textures[i] = _loader(typeof(Texture2D), Resolve(Textures[i])) as Texture2D;

            var name = string.IsNullOrEmpty(Moc) ? "CubismModel" : System.IO.Path.GetFileNameWithoutExtension(Moc);
            var go = new GameObject(name);
            new GameObject("Drawables").transform.SetParent(go.transform); // the drawables' holder, as a built model has
            var model = go.AddComponent<CubismModel>();
            model.MocBytes = moc;
            model.Textures = textures;
            go.AddComponent<CubismRenderController>();
            return model;
        }
    }
}
