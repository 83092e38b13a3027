/*
 * Routes the player from the home entry point by the tutorial progress value in
 * UserDataRepository. Below 4 it fetches the main story and starts quest 1 in the Adventure scene,
 * and at 4 it asks the player to confirm a data download. From 5 to 9 it opens the tutorial window
 * with a fixed key, and at 10 or above it goes to Home.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;

public class HomeInitPage : PagePresenter
{
	/// <summary>
	/// 表示開始時
	/// </summary>
	protected override void OnShowStart()
	{
			base.OnShowStart();
			// For example, a progress value of 4 goes to the confirm dialog, 7 to the tutorial
			// window and 12 to Home.
			if (SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial < 4)
			{
				StartCoroutine(LoadScene());
			}
			else if (SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial >= 4 && SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial < 5)
			{
				StartCoroutine(ShowConfirm());
			}
			else if (SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial >= 5 && SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial < 10)
			{
				SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.TutorialWindow, false, new TutorialWindowPageData() { tutorialKey = "tutorial_002" });
			}
			else
			{
				SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.Home, false, null);
			}
	}

	/// <summary>
	/// Runs two requests in order, each waited for and passed to DialogHandler. An error stops the
	/// coroutine and leaves the player on this page; otherwise quest 1 and its start token are
	/// stored before the scene changes.
	/// </summary>
	IEnumerator LoadScene()
	{
		SingletonMonoBehaviour<UserDataRepository>.Instance.tutorialKey = "tutorial_001";

		var mainStoryApi = ObservableClient.Get<QuestResponse>("story/main", false);
		yield return mainStoryApi;
		yield return ObservableClient.DialogHandler(mainStoryApi);
		if (mainStoryApi.HasError)
				yield break;

		SingletonMonoBehaviour<UserDataRepository>.Instance.quests = mainStoryApi.Result.Quests;
		var quest = SingletonMonoBehaviour<UserDataRepository>.Instance.quests.FirstOrDefault(x => x.QuestId == 1);
		SingletonMonoBehaviour<UserDataRepository>.Instance.SetQuestData(quest);

		var storyApi = ObservableClient.Get<QuestStartResponse>($"story/start/main/{quest.QuestId}", false);
		yield return storyApi;
		yield return ObservableClient.DialogHandler(storyApi);
		if (storyApi.HasError)
				yield break;

		SingletonMonoBehaviour<UserDataRepository>.Instance.token = storyApi.Result.Quests.Token;

		// This runs only for values below 4, so 0 to 2 clear the flag and 3 leaves it as it was.
		if (SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial != 3)
		{
			SingletonMonoBehaviour<UserDataRepository>.Instance.mustPlayEndAdv = false;
		}

		SceneManager.LoadScene(Scene.Adventure.ToString());
		SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.BGMStop();
	}

	/// <summary>
	/// Shows a confirm dialog built from localized text and waits for the answer. No returns to the
	/// Title scene; any other answer opens the HomeLoading page.
	/// </summary>
	IEnumerator ShowConfirm()
	{
			base.OnShowStart();
			string text = string.Format(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_DataDownload"), "308");
			var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Confirm, new ConfirmDialogData { text = text }, false);
			yield return dialog.WaitForDecide();
			SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
			if (dialog.decisionType == DecisionType.No)
			{
				SceneManager.LoadScene(Scene.Title.ToString());
				yield break;
			}
			SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.HomeLoading, false, null);
	}
}
