/*
 * Confirms and then clears the app's local caches: the HTTP cache, the sound and master data
 * files, the asset bundle folder and two PlayerPrefs keys. Success or failure is then reported in
 * a follow-up dialog. The clearing coroutine runs on UIManager rather than on this dialog, and it
 * holds this dialog's guard and the loading indicator until the deletions finish.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;
using System.IO;
using BestHTTP.Caching;
using Assets;
using UniRx;

public class TopCacheClearDialog : DialogPresenter, IBackButton
{
	[SerializeField]
	private Button _cancel;
	[SerializeField]
	private Button _submit;

	private void Start()
	{
		_cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(gameObject);
		// Started on UIManager, so the coroutine belongs to that object and not to this dialog's
		// GameObject.
		_submit.OnClickAsObservable().Subscribe(_ => SingletonMonoBehaviour<UIManager>.Instance.StartCoroutine(OnSubmitTask())).AddTo(gameObject);
	}

	private void OnCancel()
	{
		_decisionType = DecisionType.No;
		SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
	}

	private IEnumerator OnSubmitTask()
	{
		System.Exception error = null;
		using(GetGuardDisposable())
		using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
		{
			HTTPCacheService.BeginClear();
			// File deletion waits for a fixed second, then for the HTTP cache's clear thread to
			// finish, then for Unity's Caching to report ready.
			yield return new WaitForSeconds(1);
			yield return new WaitUntil(() => HTTPCacheService.InClearThread == false); 
			while (!Caching.ready) yield return null;


			// Any exception, such as a missing folder, skips the remaining steps and is reported
			// as a failure; deletions that already completed stay done.
			try
			{
				// Sound
				DeleteCacheFiles(CRISoundPlayer.LocalSoundDirectory);

				// Master
				string masterPath = Path.Combine(Application.persistentDataPath, "Master/");
				// Deletes only the files directly inside the folder; its subfolders and the folder
				// itself remain.
				DeleteCacheFiles(masterPath);

				// AssetBundle
				string assetPath = Path.Combine(Application.persistentDataPath, "AssetBundle/");
				// Removes the whole folder recursively, including the folder itself.
				DeleteCacheDirectory(assetPath);

				// PlayerPrefs
				PlayerPrefs.DeleteKey("prefix_playerprefs_birthday");
				PlayerPrefs.DeleteKey("Patch");
			}
			catch (System.Exception ex)
			{
				error = ex;
			}
		}

		// Dialog
		string dialogText = error == null ? SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_CacheClear_Success") : SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_CacheClear_Failed");
		DialogPresenter dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Single, new SingleDialogData() { text = dialogText });
		// The guard and loading indicator have already been released by the end of the using block
		// when the result dialog appears.
		yield return dialog.WaitForDecide();

		SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
		_decisionType = DecisionType.Yes;
		SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
	}

	private void DeleteCacheFiles(string path)
	{
		DirectoryInfo directoryInfo = new DirectoryInfo(path);
		foreach (FileInfo info in directoryInfo.GetFiles()) info.Delete();
	}

	private void DeleteCacheDirectory(string path)
	{
		Directory.Delete(path, true);
	}

    void IBackButton.OnBack() { OnCancel(); }
}
