/*
 * Sets up the Home scene when it starts. It picks the background music by tutorial step, clears
 * leftover quest and match flags, then refreshes the shared common user data from the server.
 * Below step 10 BGM_01 starts at once; otherwise it waits for the sound player to initialise and
 * plays BGM_02. Multi-touch is off only while this component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using Assets;
public class HomeScene : MonoBehaviour
{
	IEnumerator Start()
	{
		// Ends at once when the component sits in another scene, so no resets or requests happen
		// there.
		if (SceneManager.GetActiveScene().name != Scene.Home.ToString()) yield break;
		
		//チュートリアルのちゅーとりある
		if (UserDataRepository.Instance.common.Tutorial < 10)
		{
			CRISoundPlayer.Instance.PlayBgm("BGM_01", true);
		}
		else
		{
			yield return new WaitUntil(() => CRISoundPlayer.Instance.isInit);
			CRISoundPlayer.Instance.PlayBgm("BGM_02", true);
		}
		UserDataRepository.Instance.ResetQuestData();
		UserDataRepository.Instance.isBattleResult = true;
		UserDataRepository.Instance.isRoomMatch = false;
		UserDataRepository.Instance.isFriendMatch = false;
		UserDataRepository.Instance.mustPlayEndAdv = false;
		UserDataRepository.Instance.tutorialKey = string.Empty;

		if (UserDataRepository.Instance.common.Tutorial == 10) // 通常の進捗APIだとポップアップの問題でチュートリアル完了できないため、専用APIを叩く
		{
			var api = ObservableClient.Get<CommonResponse>("commons");
			yield return api;
			// On error the dialog handler runs and the coroutine ends, leaving common as it was.
			if (api.HasError)
			{
				yield return ObservableClient.DialogHandler(api);
				yield break;
			}

			UserDataRepository.Instance.common = api.Result.Commons;
		}
		else
		{
			// Posts the current step as a string, e.g. step 4 sends "4", and replaces common with
			// the reply.
			var data = new Dictionary<string, string> { { "tutorial", UserDataRepository.Instance.common.Tutorial.ToString() } };
			var api = ObservableClient.Post<CommonResponse>("commons", data);
			yield return api;
			if (api.HasError)
			{
				yield return ObservableClient.DialogHandler(api);
				yield break;
			}
			UserDataRepository.Instance.common = api.Result.Commons;
			UserDataRepository.Instance.common.Tutorial = api.Result.Commons.Tutorial; // 疑似CAS
		}
	}

	void OnEnable()
	{
		Input.multiTouchEnabled = false;
	}

	void OnDisable()
	{
		Input.multiTouchEnabled = true;
	}
}
