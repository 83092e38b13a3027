/*
 * Loads a character from an asset bundle and passes it to an L2DLoader. Load waits for the cache
 * and downloads the bundle named by the lowercased targetCharaName. It takes a prefab and an
 * animator controller from the bundle and instantiates the prefab, or an empty object if there is
 * none. It then adds an L2DLoader, waits for it to fetch the model files from Server plus
 * Live2DDataDir, and unloads the bundle.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 読み込みをFSMで操作する実験
/// </summary>
public class FSMAssetLoad : MonoBehaviour
{
    public string targetCharaName = "Alice_1";
    public string Server = "http://cdn.example/";
    public string Live2DDataDir = "Character/";
    public string AssetBundleDir = "AssetBundles/Android/live2d/anim/";

    IEnumerator Load()
    {
        // Yields once per frame until the cache system is ready.
        while (!Caching.ready)
        {
            yield return null;
        }

        // using構文は最後に、ハンドルを消去してくれる
        using (var uwr = UnityWebRequest.GetAssetBundle(Server + AssetBundleDir + targetCharaName.ToLower()))
        {
            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError) 
            {
                Debug.Log(uwr.error);
                yield break;
            }
            AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(uwr);

            GameObject prefab = null;
            RuntimeAnimatorController rac = null;
            
            var data = bundle.GetAllAssetNames();
            foreach (var asset in data)
            {
                // Only the extension decides an asset's role; with several prefabs or controllers,
                // the last one listed wins.
                switch (Path.GetExtension(asset)) 
                {
                    case ".prefab":
                        prefab = bundle.LoadAsset<GameObject>(asset);
                        break;
                    case ".controller":
                        rac = bundle.LoadAsset<RuntimeAnimatorController>(asset);
                        break;
                }
            }

            //  設定されない場合は何も読み込まないことにする
            var obj = (prefab == null ) ? new GameObject() : Instantiate(prefab);
            obj.name = "loaded" + targetCharaName;
            var l2dl = obj.AddComponent<L2DLoader>();
            l2dl.transform.SetParent(obj.transform);

            yield return StartCoroutine(l2dl.LoadL2DData(Server + Live2DDataDir, targetCharaName, rac));

            // Passing false frees the bundle but keeps the instantiated object and the loaded
            // controller.
            bundle.Unload(false);
        }
    }

}
