/*
 * Shows a quest briefing built from a StoryDialogData that holds either a regular or a partner
 * quest: the quest name plus five images taken from the quest's master data. SetReceivableData
 * must run before OnShowStart, which reads the cached data. The battle button records a Yes
 * decision. Cancel, the back button and deck editing record No, and deck editing also opens the
 * deck edit page on the player's current deck.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using UniRx;

/// <summary>
/// Carries the quest to brief; OnShowStart uses questModel when it is set and falls back to
/// partnerQuestModel only when questModel is null.
/// </summary>
public class StoryDialogData : ReceivableDataBase
{
	public UserQuestModel questModel;
	public UserPartnerQuestModel partnerQuestModel;
}

public class StoryDialog : DialogPresenter, IBackButton, IDataReceiver
{
	[SerializeField]
	private Button _cancel;
	[SerializeField]
	private Button _deckEdit;
	[SerializeField]
	private Button _battleStart;
	[SerializeField]
	private Text _title;
	[SerializeField]
	private Image _item;
	[SerializeField]
	private Image _leftC;
	[SerializeField]
	private Image _rightC;
	[SerializeField]
	private Image _leftName;
	[SerializeField]
	private Image _rightName;
	
	private StoryDialogData _dataCache;
	
	private void Start()
	{
		_cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(gameObject);
		_deckEdit.OnClickAsObservable().Subscribe(_ => OnDeckEdit()).AddTo(gameObject);
		_battleStart.OnClickAsObservable().Subscribe(_ => {
			_decisionType = DecisionType.Yes;
		}).AddTo(gameObject);
	}

	private void OnCancel()
	{
		_decisionType = DecisionType.No;
	}

	private void OnDeckEdit()
	{
		_decisionType = DecisionType.No;

    	// First throws InvalidOperationException when no deck has the common DeckId.
    	UserDeckModel homeDeck = SingletonMonoBehaviour<UserDataRepository>.Instance.decks.First(x => x.DeckId == SingletonMonoBehaviour<UserDataRepository>.Instance.common.DeckId);
    	// The page takes a position in the decks array rather than a deck id, so the matching
    	// deck's index is looked up; for example, DeckId 7 stored at decks[2] gives deckIndex 2.
    	int homeIndex = Array.IndexOf(SingletonMonoBehaviour<UserDataRepository>.Instance.decks, homeDeck);
		
    	DeckEditPageData data = new DeckEditPageData() { deckIndex = homeIndex };
		SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.DeckEdit, true, data);
	}


	protected override void OnShowStart()
	{
		base.OnShowStart();
		
		// When both models are null nothing is refreshed, and the previous text and images stay.
		if(_dataCache.questModel != null)
		{
			_title.text = _dataCache.questModel.GetQuestMaster().Name;
			// Subscribe with no handlers only starts each load; the method returns without waiting
			// for the textures.
			SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_dataCache.questModel.ImgPath, ImageSize.UnSpecified, _item).Subscribe();
			SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_dataCache.questModel.GetQuestMaster().UserImgPath, ImageSize.M, _leftC).Subscribe();
			SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_dataCache.questModel.GetQuestMaster().EnemyImgPath, ImageSize.M, _rightC).Subscribe();
			SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_dataCache.questModel.GetQuestMaster().UserNameImgPath, ImageSize.UnSpecified, _leftName).Subscribe();
			SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_dataCache.questModel.GetQuestMaster().EnemyNameImgPath, ImageSize.UnSpecified, _rightName).Subscribe();
		}
		else if(_dataCache.partnerQuestModel != null)
		{
			_title.text = _dataCache.partnerQuestModel.GetQuestMaster().Name;
			SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_dataCache.partnerQuestModel.ImgPath, ImageSize.UnSpecified, _item).Subscribe();
			SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_dataCache.partnerQuestModel.GetQuestMaster().UserImgPath, ImageSize.M, _leftC).Subscribe();
			SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_dataCache.partnerQuestModel.GetQuestMaster().EnemyImgPath, ImageSize.M, _rightC).Subscribe();
			SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_dataCache.partnerQuestModel.GetQuestMaster().UserNameImgPath, ImageSize.UnSpecified, _leftName).Subscribe();
			SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_dataCache.partnerQuestModel.GetQuestMaster().EnemyNameImgPath, ImageSize.UnSpecified, _rightName).Subscribe();
		}
	}

	void IBackButton.OnBack() { OnCancel(); }

	void IDataReceiver.SetReceivableData(ReceivableDataBase data)
	{
		// Stores null when data is not a StoryDialogData, which makes OnShowStart throw on its
		// first access.
		_dataCache = data as StoryDialogData;
	}
}
