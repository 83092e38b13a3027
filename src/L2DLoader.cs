/*
 * Builds a Live2D Cubism model from files fetched at run time. LoadL2DData downloads the .moc3,
 * .model3.json and .png files in that order into public fields, then calls BuildModel. BuildModel
 * passes normalFileLoad2 to CubismModel3Json as its file reader, so the builder receives these
 * stored fields instead of reading from disk.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Live2D.Cubism.Core;
using Live2D.Cubism.Framework.Json;
using Live2D.Cubism.Rendering;

/// <summary>
/// 外部から読み込んだソースからモデルを作る
/// </summary>
public class L2DLoader : MonoBehaviour
{
    [HideInInspector]
    public string json;
    [HideInInspector]
    public byte[] moc3;
    [HideInInspector]
    public Texture2D tex2d;

    [HideInInspector]
    public CubismModel c3model;

    /// <summary>
    /// Each URL is inServer + inChar + extension, so inServer must end with a separator:
    /// "Character/" and "Alice_1" give "Character/Alice_1.moc3".
    /// </summary>
    public IEnumerator LoadL2DData(string inServer, string inChar, RuntimeAnimatorController rac)
    {
        // .moc3ファイルのロード。fetchが使えそうだけど、fetchサンプルが見つからない
        using (var uwr = UnityWebRequest.Get(inServer + inChar + ".moc3")) 
        {
            // A failed request stops the load before any body data is stored.
            yield return uwr.SendWebRequest();
            if (!string.IsNullOrEmpty(uwr.error))
            {
                Debug.LogError("moc3 load failed [" + uwr.error + "]");
                yield break;
            }
            moc3 = uwr.downloadHandler.data;
        }

        // .model3.jsonファイルのロード
        using (var uwr = UnityWebRequest.Get(inServer + inChar + ".model3.json")) 
        {
            yield return uwr.SendWebRequest();
            // On failure, fields already downloaded keep their new data and BuildModel is not
            // called.
            if (!string.IsNullOrEmpty(uwr.error))
            {
                Debug.LogError("model3.json load failed [" + uwr.error + "]");
                yield break;
            }
            json = uwr.downloadHandler.text;
        }

        // 画像のロード。
        using (var uwr = UnityWebRequest.Get(inServer + inChar + ".png"))
        {
            yield return uwr.SendWebRequest();
            if (!string.IsNullOrEmpty(uwr.error))
            {
                Debug.LogError("png load failed [" + uwr.error + "]");
                yield break;
            }
            //  2回目のためにテクスチャとしてオブジェクト破棄
            if (tex2d)
            {
                // Destroys the previous texture so a repeated load does not leave it in memory.
                Destroy(tex2d);
            }
            tex2d = new Texture2D(0, 0, TextureFormat.RGBA32, false);
            // LoadImage resizes the zero-sized texture to the image's dimensions.
            tex2d.LoadImage(uwr.downloadHandler.data);
        }
        BuildModel(rac);
    }

    /// <summary>
    /// 内部の情報からモデルつくり
    /// </summary>
    /// <param name="isParseCamera">sortmode自動変更</param>
    public void BuildModel(RuntimeAnimatorController rac, bool isParseCamera = false)
    {
        // The path is null because normalFileLoad2 ignores it and answers only by the requested
        // type.
        var model3 = CubismModel3Json.LoadAtPath(null, normalFileLoad2);
        c3model = model3.ToModel();

        var anim = c3model.GetComponent<Animator>();
        if (anim == null)
        {
            anim = c3model.gameObject.AddComponent<Animator>();
        }

        anim.runtimeAnimatorController = rac;

        // カメラ順序自動パラメータ修正が有効なら。
        if (isParseCamera)
        {
            // カメラの設定で順序を自動修正する
            var crc = c3model.GetComponent<CubismRenderController>();
            crc.SortingMode = CubismSortingMode.BackToFrontOrder;
        }

    }

    /// <summary>
    /// 保存してあったファイルをLive3D側の読み込ませる。
    /// アセットストアのCubismModel3Jsonコードを参照している。
    /// </summary>
    object normalFileLoad2(System.Type assetType, string assetPath){

        // Every Texture2D request returns the same tex2d, so all texture slots of the model get
        // this one image.
        if (assetType == typeof(byte[])) 
        {
            return moc3;
        }
        if (assetType == typeof(string)) 
        {
            return json;
        }
        if (assetType == typeof(Texture2D)) 
        {
            return tex2d;
        }
        Debug.LogError("loadassetpath で assetTypeに知らない値がきました [" + assetType.ToString() + "]");
        return null;
    
    }

}
