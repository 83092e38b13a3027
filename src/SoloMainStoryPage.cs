/*
 * Shows the main story chapter list. Before showing, it fetches the main story quests and gives
 * each quest its chapter id. On show, it gathers the chapters that still hold at least one quest
 * that is neither finished nor cleared. It orders them by descending Id, sizes the scroll to that
 * count and publishes the array to the repository as displayingChapters.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Battle;
using UnityEngine;

public class SoloMainStoryPage : PagePresenter,
	IRightNavigationParts,
	IHelpParts,
	ILowerSubTitleParts,
	IBackButton,
	IBgEffect
{
	[SerializeField]
	private InfiniteScrollEx _scroll;

    public override IEnumerator OnPreShow()
	{
		var api = ObservableClient.Get<QuestResponse>("story/main", true);

		yield return api;
		// A failed request raises its error at the yield, so api.Result is read only after a success.
		SingletonMonoBehaviour<UserDataRepository>.Instance.quests = api.Result.Quests;

		// Chapter ids must be set here, because OnShowStart groups quests by ChapterId.
		SingletonMonoBehaviour<UserDataRepository>.Instance.quests.ToList().ForEach(x => { x.SetChapterId(); });

	}

	protected override void OnShowStart()
	{
		base.OnShowStart();
		var chapterList = new List<MasterChapterModel>();

		// This pass drops FINISH quests and groups the rest by chapter.
		var unfinishedQuestsByChapter = SingletonMonoBehaviour<UserDataRepository>
			.Instance
			.quests
			.Where(q => q.State != (int) StateType.FINISH)
			.GroupBy(q => q.ChapterId)
			.ToArray();

		unfinishedQuestsByChapter
			.ToList()
			.ForEach(chapter =>
			{
				// The inner filter also drops CLEAR quests, so a chapter whose remaining quests
				// are all cleared adds no entry.
				chapter.Where(quest => quest.State != (int) StateType.FINISH
				                       && quest.State != (int) StateType.CLEAR).ToList().ForEach(questModel =>
				                       {
					                       // One chapter master is added per qualifying quest, so
					                       // a chapter appears several times until the Distinct
					                       // below.
					                       chapterList.Add(questModel.GetChapterMaster());
				                       });
			});

		// Distinct uses MasterChapterModel's default equality. For example, chapters 1, 3, 3
		// become 3, 1.
		chapterList = chapterList.ToArray().Distinct().OrderByDescending(x => x.Id).ToList();
		_scroll.RefreshItems(chapterList.Count());
		SingletonMonoBehaviour<UserDataRepository>.Instance.displayingChapters = chapterList.ToArray();
	}

	public string GetTitle()
	{
		return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Solo");
	}

	public void OnHelp()
	{
		Application.OpenURL("http://help.example/webview/help/solo.html#sub01");
	}

	public string GetSubTitle()
	{
		return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("SubTitle_StoryMain");
	}

	public void OnBack()
	{
		SingletonMonoBehaviour<UIManager>.Instance.HidePage();
	}

	BgEffectParts.ColorCategory IBgEffect.GetBgColor()
	{
		return BgEffectParts.ColorCategory.LightGreen;
	}
}
