/*
 * Shows the partner story list. Before showing, it fetches partner quests with their partners into
 * the repository. On each show, it destroys the previously created items and maps every unfinished
 * quest to its partner through the master partner quests. It keeps one entry per partner in
 * first-seen order and instantiates a prototype item for each one under the scroll content.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Battle;
using Unity.Linq;
using UnityEngine;

public class SoloPartnerStoryPage : PagePresenter,
	IRightNavigationParts,
	IHelpParts,
	ILowerSubTitleParts,
	IBackButton,
	IBgEffect
{
	[SerializeField]
	GameObject _scrollContent;

	[SerializeField]
	GameObject _partnerItemProto;

	/// <summary>
	/// Holds the items created by the last show, so the next show can destroy them.
	/// </summary>
	private List<GameObject> _itemList = new List<GameObject>();

	void Start()
	{
	}

	public override IEnumerator OnPreShow()
	{
		var api = ObservableClient.Get<PartnerQuestResponse>("story/partner?embed=partners", true);
		yield return api;
		SingletonMonoBehaviour<UserDataRepository>.Instance.partnerQuests = api.Result.PartnerQuests;
		SingletonMonoBehaviour<UserDataRepository>.Instance.partners = api.Result.Partners;
	}

	protected override void OnShowStart()
	{
		base.OnShowStart();
		// The old items are destroyed and the list is then cleared, so it holds no references to
		// destroyed objects.
		_itemList.Destroy(true, false);
		_itemList.Clear();
		var quests = SingletonMonoBehaviour<UserDataRepository>.Instance.partnerQuests
			.Where(p => p.State != (int) StateType.FINISH)
			.ToArray();
		var list = new List<UserPartnerModel>();
		var history = new List<int>();
		// マスターと統合してパートナーのIDを生成する
		foreach (var x in quests)
		{
			// The partner is found through the master partner quest whose Id equals the quest's
			// QuestId.
			var id = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterPartnerQuests
				.Where(x1 => x1.Id == x.QuestId)
				.FirstOrDefault()
				.PartnerId;

			// 被りがあったら何もしない
			if (history.Contains(id))
			{
				continue;
			}

			history.Add(id);

			// Every entry gets Status 1, whatever the partner's actual status is.
			UserPartnerModel model = new UserPartnerModel()
			{
				PartnerId = id,
				Status = 1
			};
			list.Add(model);
		}

		for (var i = 0; i < list.Count; i++)
		{
			GameObject item = Instantiate(_partnerItemProto, _scrollContent.transform);
			item.GetComponent<PartnerStoryItem>().SetInformation(list[i]);
			// Each clone is activated explicitly after its information is set.
			item.SetActive(true);
			_itemList.Add(item);
		}
	}

	public string GetTitle()
	{
		return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Solo");
	}

	public string GetSubTitle()
	{
		return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("SubTitle_StoryPartner");
	}

	public void OnHelp()
	{
		Application.OpenURL("http://help.example/webview/help/solo.html#sub02");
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
