/*
 * Keeps downloaded asset bundles in step with a remote patch list and loads textures from them.
 * Download fetches patch.json from Configs.STRAGE_URI plus AssetBundlePath and compares each
 * entry's CRC with the list stored in PlayerPrefs under LocalPatch. It downloads new or changed
 * files into persistentDataPath/AssetBundle/ and saves the list after each entry. Load reads from
 * Resources while tutorial progress is below 10; otherwise it opens bundles from that directory
 * and caches them in bundleDic. Later loads therefore rely on Download having written the bundle
 * files.
 */
using UniRx;
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AssetBundleManager : SingletonMonoBehaviour<AssetBundleManager>
{
	public const string AssetBundleDirName = "AssetBundle/";
	public const string PatchFile = "patch.json";
	public const string LocalPatch = "Patch";
	public const string LocalTexturePath = "Texture/";

	/// <summary>
	/// Remote path only: it is appended to the storage URI for patch.json and for each bundle,
	/// while the local files go under GetDirectory.
	/// </summary>
	private string AssetBundlePath = "AssetBundle/Android/";
	/// <summary>
	/// Opened bundles keyed by the key computed in Load; an entry is added only when LoadFromFile
	/// returns a bundle, so a failed open is tried again on the next call.
	/// </summary>
	private Dictionary<string, AssetBundle> bundleDic = new Dictionary<string, AssetBundle>();
	/// <summary>
	/// Attempts per patch entry; failed downloads wait 2 seconds between attempts.
	/// </summary>
	private int retryCount = 5;

	[Serializable]
	struct AssetBundleJsonResponse
	{
		public AssetBundleJsonModel list;
	}

	[Serializable]
	struct AssetBundleJsonModel
	{
		public string card;
		public string sound;
		public string texture;
	}

	/// <summary>
	/// One patch-list entry: key is a "directory/file" path relative to AssetBundlePath, value the
	/// CRC as a decimal string.
	/// </summary>
	[Serializable]
	private struct PatchModel
	{
		public string key;
		public string value;
	}

	private string GetDirectory()
	{
		return Path.Combine (Application.persistentDataPath, AssetBundleDirName);
	}

	private string GetPath(string fileName)
	{
		// AssetBundleDirName ends with "/", so plain concatenation yields a valid file path.
		return GetDirectory () + fileName;
	}

	/// <summary>
	/// Coroutine that resolves a texture, assigns it to the component through SetTexture, then
	/// emits one Unit and completes, so subscribers always finish even when loading fails.
	/// </summary>
	public IEnumerator Load<TImage>(UniRx.IObserver<Unit> observer, string assetBundleName, ImageSize size, TImage image) where TImage : Component
	{
		yield return new WaitForEndOfFrame ();
		assetBundleName = assetBundleName.ToLower ();
		var assetDirectory = Path.GetDirectoryName(assetBundleName);
		var assetName = Path.GetFileNameWithoutExtension (assetBundleName);
        string path = string.Empty;
		string key = string.Empty;
		// After lowercasing, "card/a/b.png" has three parts, giving path and key "card/a", a
		// bundle holding several assets. "card/b.png" gives "card/b", one bundle per asset.
		if (assetBundleName.Split ('/').Length >= 3) {
			path = assetDirectory;
			key = assetDirectory;
		} else {
			path = Path.Combine(assetDirectory, assetName);
			key = assetDirectory + "/" + assetName;
		}

        Texture2D cache = null;
        // Before tutorial step 10, textures come from Resources under "Texture/" rather than from
        // downloaded bundles.
        if (SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial < 10)
        {
           if (size != ImageSize.UnSpecified) {
				// The file name itself is the format string, so "icon_{0}.png" with a size value
				// named Small becomes "icon_small".
				var fileNameWithoutExtension = string.Format (Path.GetFileNameWithoutExtension (assetBundleName), size.ToString ()).ToLower();
                cache = Resources.Load(LocalTexturePath + path + "/" + fileNameWithoutExtension) as Texture2D;
			}
			else {
                cache = Resources.Load(LocalTexturePath + path) as Texture2D;
			}
        }
        else{
			if (!bundleDic.ContainsKey (key)) {
				AssetBundle assetBundle = AssetBundle.LoadFromFile (GetPath(path));
				if (assetBundle != null) {
					bundleDic.Add (key, assetBundle);
				}
			}
			// If the bundle could not be opened, bundleDic[key] throws; the catch logs the path
			// and falls back to a 1x1 texture.
			try {
				var bundle = bundleDic [key];
				if (size != ImageSize.UnSpecified) {
					var fileNameWithoutExtension = string.Format (Path.GetFileNameWithoutExtension (assetBundleName), size.ToString ()).ToLower();
					cache = bundle.LoadAsset<Texture2D>(fileNameWithoutExtension);
				}
				else {
					cache = (Texture2D)bundle.LoadAsset (Path.GetFileNameWithoutExtension (assetBundleName));
				}
			} catch {
				Debug.LogError ("Load Error : Path = " + path);
                cache = new Texture2D(1,1);
			}
        }

		// When a load returns null, a 1x1 texture is used so the observer still completes.
		if (cache == null) {
			cache = new Texture2D(1,1);
		}
		SetTexture (image, cache);
		observer.OnNext (Unit.Default);
        observer.OnCompleted();
	}

	private void SetTexture(Component image, Texture2D texture)
	{
		if (image is Image) {
			(image as Image).sprite = Sprite.Create(texture, new Rect (0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		} else if (image is RawImage) {
			(image as RawImage).texture = texture;
		} else if (image is SpriteRenderer) {
			(image as SpriteRenderer).sprite = Sprite.Create(texture, new Rect (0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		} else if (image is UI_GraphicDeform) {
			(image as UI_GraphicDeform).texture = texture;
		}
	}

	/// <summary>
	/// Coroutine that reports progress from 0 to 1 as entries are processed; a failed patch-list
	/// fetch or a final failed retry shows a dialog and returns to the Title scene instead of
	/// finishing.
	/// </summary>
	public IEnumerator Download(UniRx.IProgress<float> inProgress = null, bool isTutorial = false)
    {
		SafeReport(inProgress, 0.0f);
		var localPatchList = new List<PatchModel> ();
		// The stored list records the CRC of every file already written, keyed like the remote
		// list.
		var localAssetBundleJson = PlayerPrefs.GetString(LocalPatch);
		if(!string.IsNullOrEmpty(localAssetBundleJson)) {
			localPatchList = JsonUtility.FromJson<Serialization<PatchModel>> (localAssetBundleJson).ToList();
		}

		string rootDirectory = string.Empty;
		var versionJsonURL = Configs.STRAGE_URI + AssetBundlePath + PatchFile;
		var patchList = new List<PatchModel>();
		using (var wwwJson = UnityWebRequest.Get(versionJsonURL)) {
			yield return wwwJson.SendWebRequest ();
			if (!string.IsNullOrEmpty (wwwJson.error)) {
				wwwJson.Dispose ();
				var dialog = UIManager.Instance.ShowDialog (Dialog.Single, new SingleDialogData { 
					text = "ダウンロードに失敗しました。",
					errorCode = 0
				});

				yield return dialog.WaitForDecide ();
				yield return new WaitWhile (() => {
					return dialog.decisionType == DecisionType.Yes;
				});
				UIManager.Instance.HideDialog ();
				SceneManager.LoadScene (Scene.Title.ToString ());
				yield break;
			}

			// Replaces the empty list only after a successful fetch; the error branch above has
			// already left the coroutine.
			patchList = JsonUtility.FromJson<Serialization<PatchModel>>(wwwJson.downloadHandler.text).ToList();
		}

		var count = 0;
		foreach (var patch in patchList) {
			count++;
			// Entries with an empty value skip the comparison and are always downloaded, but they
			// are never recorded locally.
			if (!string.IsNullOrEmpty (patch.value)) {
				// uint.Parse throws on non-numeric text, ending the coroutine; "0123" is stored as
				// "123", so the comparison uses normalized numbers.
				var latestCRC = uint.Parse (patch.value);
				if (localPatchList.Any (l => l.key == patch.key)) {
					string localCRC = localPatchList.Where (l => l.key == patch.key).FirstOrDefault ().value;
					// The checksum is updated in memory before the download finishes; if the
					// write later fails, the entry is dropped so it downloads again.
					if (localCRC != latestCRC.ToString ()) {
						// Overwrites the existing entry at its own index so the list order stays
						// stable.
						int lastIndex = localPatchList.IndexOf (localPatchList.FirstOrDefault (l => l.key == patch.key));
						PatchModel setting = localPatchList.Where (l => l.key == patch.key).Select (data => {
							data.key = patch.key;
							data.value = latestCRC.ToString ();
							return data;
						}).FirstOrDefault ();
						localPatchList [lastIndex] = setting;
					} else {
						SafeReport (inProgress, ( float )count / ( float )patchList.Count);
						continue;
					}
				} else {
					PatchModel setting = new PatchModel ();
					setting.key = patch.key;
					setting.value = latestCRC.ToString ();
					localPatchList.Add (setting);
				}
			}

			// Keys need at least one "/": "card/abc" gives directory "card" and file "abc", and
			// anything after a second "/" is ignored.
			rootDirectory = patch.key.Split (new [] {"/"}, System.StringSplitOptions.None) [0];
			var fileName = patch.key.Split(new[] { "/" }, System.StringSplitOptions.None)[1];

			var downloadURL = Configs.STRAGE_URI + AssetBundlePath + patch.key;
			// The timestamp query makes each request URL differ from one second to the next.
			downloadURL += (downloadURL.Contains ("?") ? "&" : "?") + "t=" + DateTime.Now.ToString ("yyyyMMddHHmmss");
			var written = false;
			for (var i = 0; i < retryCount; i++) {//エラー起きたら５回リトライ。

				using(WWW www = new WWW(downloadURL + "?time=" + DateTime.Now.GetHashCode())) {
					yield return www;
					if (!string.IsNullOrEmpty (www.error)) {
						Debug.LogError (www.error);
						www.Dispose ();

						// Only the last failed attempt shows the dialog; earlier ones wait and
						// retry.
						if (i == retryCount - 1) {
							var dialog = UIManager.Instance.ShowDialog(Dialog.Single, new SingleDialogData { 
								text = "ダウンロードに失敗しました。",
								errorCode = 0
							});

							yield return dialog.WaitForDecide();
							yield return new WaitWhile(() => {
								return dialog.decisionType == DecisionType.Yes;
							});
							UIManager.Instance.HideDialog();
							SceneManager.LoadScene(Scene.Title.ToString());
							yield break;
						}

						yield return new WaitForSeconds (2.0f);
						continue;
					}
					string path = GetPath (rootDirectory);
					if (!Directory.Exists (path)) {
						Directory.CreateDirectory (path);
					}
					try {
						// A write error retries the download immediately, without the 2-second
						// wait.
						File.WriteAllBytes (path + "/" + fileName, www.bytes);
						written = true;
						break;
					} catch (Exception e) {
						Debug.LogError (e.Message);
						continue;
					}
				}
			}

			if (!written) {
				localPatchList.RemoveAll (l => l.key == patch.key);
			}

			// Saving after every entry keeps finished downloads recorded even if a later entry
			// sends the player back to the title scene.
			var localAssetBundleList = new Serialization<PatchModel> (localPatchList);
			var json = JsonUtility.ToJson (localAssetBundleList);
			PlayerPrefs.SetString (LocalPatch, json);
			PlayerPrefs.Save ();
			SafeReport (inProgress, ( float )count / ( float )patchList.Count);
		}

		SafeReport (inProgress, 1.0f);
		yield return new WaitForEndOfFrame ();
	}

	private void SafeReport (UniRx.IProgress<float> inProgress, float progress)
	{
		if (inProgress != null) {
			inProgress.Report (progress);
		}
	}
}
