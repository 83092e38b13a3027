/*
 * Loads one Live2D character at a time and keeps it as a child of this object. Load downloads the
 * character's asset bundle, builds a holder from its prefab (or an empty object), adds an
 * L2DLoader and waits for it, then replaces the previous character and passes the model to
 * L2DCrossFade. The character and loadedName fields change together only after a load succeeds, so
 * a repeat call with the same name skips all work and only reports the name. The shop helpers
 * drive static flags on L2DSelectAndPlay that other code reads.
 */
using System.Collections;
using System.IO;
using Assets;
using HutongGames.PlayMaker.Actions;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Live2D キャラの表示。アセットバンドル（FSM 付きプレハブとアニメーター）を読み、L2DLoader でモデルを作る。
/// </summary>
public class L2DDraw : SingletonMonoBehaviour<L2DDraw>
{
    // Defaults as in FSMAssetLoad; both are relative to Configs.STRAGE_URI.
    [SerializeField] private string live2DDataDir = "Character/";
    /// <summary>
    /// The bundle URL is Configs.STRAGE_URI, then this folder, then the lower-cased character name.
    /// </summary>
    [SerializeField] private string assetBundleDir = "AssetBundles/Android/live2d/anim/";

    [SerializeField] private uGUIClickSender clickSender;

    // Shop sheet cue names, indexed by SayShop's argument (0 and 1 greetings, 2 leaving).
    [SerializeField] private string[] shopVoices;

    private GameObject character;
    private string loadedName;

    public static void SetShopMode()
    {
        L2DSelectAndPlay.isShopMode = true;
    }

    public static void UnSetShopMode()
    {
        L2DSelectAndPlay.isShopMode = false;
    }

    /// <summary>
    /// 読み込み済みのキャラならそのまま完了する。OnNext にはキャラ名を渡す。
    /// </summary>
    public IEnumerator Load(string charName, int partnerId, UniRx.IObserver<string> observer, CancellationToken ct)
    {
        if (charName != loadedName)
        {
            GameObject obj;
            L2DLoader loader;
            using (var uwr = UnityWebRequest.GetAssetBundle(Configs.STRAGE_URI + assetBundleDir + charName.ToLower()))
            {
                yield return uwr.SendWebRequest();
                // On cancellation the observer gets neither OnNext nor OnCompleted; leaving the
                // using block disposes the request.
                if (ct.IsCancellationRequested)
                {
                    yield break;
                }
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    // The caller's page goes on without a model, as FSMAssetLoad does.
                    Debug.LogError(charName + " : " + uwr.error);
                    observer.OnCompleted();
                    yield break;
                }

                var bundle = DownloadHandlerAssetBundle.GetContent(uwr);
                GameObject prefab = null;
                RuntimeAnimatorController rac = null;
                // If the bundle holds more than one prefab or controller, the last one listed of
                // each kind is kept.
                foreach (var asset in bundle.GetAllAssetNames())
                {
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

                // Without a prefab, an empty holder is made so the loader still has an object to
                // be added to.
                if (prefab == null)
                {
                    obj = new GameObject();
                    obj.transform.SetParent(transform);
                }
                else
                {
                    obj = Instantiate(prefab, transform);
                }
                obj.name = "loaded" + charName;
                loader = obj.AddComponent<L2DLoader>();
                yield return StartCoroutine(loader.LoadL2DData(Configs.STRAGE_URI + live2DDataDir, charName, rac));
                // Unload(false) frees the bundle but keeps the prefab instance and the controller
                // already loaded from it.
                bundle.Unload(false);
            }

            // A cancel during model loading throws away only the new holder; the previous
            // character stays and loadedName is unchanged.
            if (ct.IsCancellationRequested)
            {
                Destroy(obj);
                yield break;
            }

            // Parenting the model under the holder means that destroying the holder on the next
            // swap removes the model too.
            loader.c3model.transform.SetParent(obj.transform);
            if (character != null)
            {
                Destroy(character);
            }
            character = obj;
            loadedName = charName;
            SingletonMonoBehaviour<L2DCrossFade>.Instance.init(loader.c3model.gameObject);
        }

        observer.OnNext(charName);
        observer.OnCompleted();
    }

    /// <summary>
    /// ショップのセリフを再生し、終わるまで待つ
    /// </summary>
    public IEnumerator SayShop(int index)
    {
        // A missing table or an index past its end returns at once, leaving sayEnd as it was.
        if (shopVoices == null || index >= shopVoices.Length)
        {
            yield break;
        }

        L2DSelectAndPlay.ShopSayNumber = index;
        L2DSelectAndPlay.sayEnd = false;
        var playback = SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayShop(shopVoices[index]);
        // Polls the playback each frame; sayEnd turns true only once the CRI playback reports
        // Removed.
        yield return new WaitWhile(() => playback.status != CriAtomExPlayback.Status.Removed);
        L2DSelectAndPlay.sayEnd = true;
    }

    public void SetActiveUguiClickSender(bool active)
    {
        clickSender.gameObject.SetActive(active);
    }
}
