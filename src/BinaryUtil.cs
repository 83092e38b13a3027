/*
 * Reads, writes and deep-copies objects through one shared BinaryFormatter, so every object in the
 * graph must be serializable. Before any formatter use, each entry point sets the
 * MONO_REFLECTION_SERIALIZER environment variable when running on the iPhone player.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class BinaryUtil
{
    private static readonly BinaryFormatter _bf = new BinaryFormatter();

    private static void SetEnvironmentVariable()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        }
    }

    public static TClass Read<TClass>(string path)
    {
        // When the file is missing, this returns null for a reference-type TClass, but unboxing
        // null to a value type throws.
        return (TClass) Read(path);
    }

    public static object Read(string path)
    {
        SetEnvironmentVariable();
        object data = null;
        // A missing file yields null rather than an exception.
        if (File.Exists(path)) {
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read)) {
                data = _bf.Deserialize(fs);
            }
        }
        return data;
    }

    public static void Write(string path, object obj)
    {
        SetEnvironmentVariable();
        // FileMode.Create replaces any existing file.
        using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write))
        {
            _bf.Serialize(fs, obj);
        }
    }

    /// <summary>
    /// オブジェクトをディープコピーする。
    /// </summary>
    /// <typeparam name="TClass">オブジェクトの型</typeparam>
    /// <param name="target">ターゲットオブジェクト</param>
    /// <returns>ディープコピーしたオブジェクトインスタンス</returns>
    public static TClass DeepCopy<TClass>(TClass target)
    {
        SetEnvironmentVariable();
        TClass serializedObj;

        using (var stream = new MemoryStream())
        {
            _bf.Serialize(stream, target);
            // The stream is rewound so Deserialize reads from the first byte just written.
            stream.Position = 0;
            serializedObj = (TClass)_bf.Deserialize(stream);
            stream.Close();
        }

        return serializedObj;
    }
}
