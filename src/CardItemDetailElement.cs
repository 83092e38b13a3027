/*
 * One page of the card detail dialog, bound to the parent's detailModels by list index. Display
 * puts the current master into the large card view, then sets up the leader, deck-edit, voice and
 * level buttons from the display type and open type in the parent's _dataCache. The level buttons
 * switch the page between masters that share a BaseCardId. Button clicks go to the parent dialog
 * with the current master.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UniRx;

public class CardItemDetailElement : MonoBehaviour
{
	[SerializeField] private CardDetailDialog _parent;
	[SerializeField] private CardItemDetail _cardDetail;
	[SerializeField] private Button _disable;
	[SerializeField] private Button _leader;
	[SerializeField] private Button _voice;
	[SerializeField] private Button _deckEdit;
	[SerializeField] private CanvasGroup _cardDetailTextGroup;
	[SerializeField] private Button[] _levelButtons;

	private MasterCardModel _modelCache;
	private bool _disableFlag;

	void Start()
	{
		_disable.OnClickAsObservable().Subscribe(_ =>
		{
			StartCoroutine(OnFullDisplayTask());
		}).AddTo(gameObject);

		_leader.OnClickAsObservable().Subscribe(_ =>
		{
			_parent.OnLeader(_modelCache);
		}).AddTo(gameObject);

		_voice.OnClickAsObservable().Subscribe(_ =>
		{
			_parent.OnVoice(_modelCache);
		}).AddTo(gameObject);

		_deckEdit.OnClickAsObservable().Subscribe(_ =>
		{
			// Passes the card id to the callback held in the parent's _dataCache, then closes the
			// dialog.
			_parent._dataCache.callback(_modelCache.CardId);
			SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
		}).AddTo(gameObject);
	}

	/// <summary>
	/// Each press flips between hiding and showing the detail text with a 0.1 second fade; the
	/// parent's guard is held until the fade finishes and released when the using block ends.
	/// </summary>
	private IEnumerator OnFullDisplayTask()
	{
		_disableFlag = !_disableFlag;

		using (_parent.GetGuardDisposable())
		{
			yield return DOTween.To(() => _cardDetailTextGroup.alpha, x => _cardDetailTextGroup.alpha = x, _disableFlag ? 0.0f : 1.0f, 0.1f).WaitForCompletion();
		}
	}

    public void OnRefreshElement(LayoutElementEx element)
    {
		// A refreshed page always starts with the text shown, whatever the previous card left.
		_modelCache = _parent.detailModels[element.index];

		_cardDetailTextGroup.alpha = 1.0f;
		_disableFlag = false;

		Display();
    }
	
	private void DisplayLvButton(bool enable)
	{
		_levelButtons[0].transform.parent.gameObject.SetActive(enable);

		if (!enable) return;

		// All levels of this card, lowest first. Button i selects cardModels[i], so there must be
		// at least as many entries as buttons.
		var cardModels = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards.Where(x => x.BaseCardId == _modelCache.BaseCardId).OrderBy(x => x.Level).ToArray();

		for (int i = 0; i < _levelButtons.Length; i++)
		{
			var iCache = i;
			// Old listeners are removed because Display runs this again on every refresh and every
			// level change.
			_levelButtons[i].GetComponent<Button>().onClick.RemoveAllListeners();
			_levelButtons[i].GetComponent<Button>().onClick.AddListener(() =>
			{
				_modelCache = cardModels[iCache];
				Display();
			});

			_levelButtons[i].GetComponent<UI_SpriteSwitch>().Change(_modelCache == cardModels[iCache] ? 0 : 1);
		}
	}

	private void Display()
	{
		_cardDetail.SetInformation(_modelCache);

		_leader.transform.localPosition = new Vector3(0, _leader.transform.localPosition.y, _leader.transform.localPosition.z);
		_deckEdit.gameObject.SetActive(false);

		if (_parent._dataCache.displayType == CardItemBase.DisplayType.DeckDetail)
		{
			_leader.gameObject.SetActive(true);
			// Sprite 1 when this card leads the deck being shown; the deck edit branch below does
			// the same check against the deck being edited.
			_leader.GetComponent<UI_SpriteSwitch>().Change(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingDeck.LeaderCardId != _modelCache.CardId ? 0 : 1);
		}
		else if (_parent._dataCache.displayType == CardItemBase.DisplayType.DeckEdit)
		{
			// Inside the deck, only the deck-edit button shows, centered, with sprite 1. Outside
			// it, the deck-edit and leader buttons sit side by side at -140 and 140.
			switch(_parent._dataCache.openDisplayType)
			{
				case CardItemDraggable.OpenDisplayType.DeckEditIn:
					_leader.gameObject.SetActive(false);
					_deckEdit.gameObject.SetActive(true);
					_deckEdit.transform.localPosition = new Vector3(0, _deckEdit.transform.localPosition.y, _deckEdit.transform.localPosition.z);
					_deckEdit.GetComponent<UI_SpriteSwitch>().Change(1);
					break;
				case CardItemDraggable.OpenDisplayType.DeckEditOut:
					_deckEdit.gameObject.SetActive(true);
					_deckEdit.transform.localPosition = new Vector3(-140, _deckEdit.transform.localPosition.y, _deckEdit.transform.localPosition.z);
					_deckEdit.GetComponent<UI_SpriteSwitch>().Change(0);
					_leader.gameObject.SetActive(true);
					_leader.transform.localPosition = new Vector3(140, _leader.transform.localPosition.y, _leader.transform.localPosition.z);
					break;
			}

			_leader.GetComponent<UI_SpriteSwitch>().Change(SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.LeaderCardId != _modelCache.CardId ? 0 : 1);
		}
		else
		{
			_leader.gameObject.SetActive(false);
		}
		
		// ボイス
		if (_parent._dataCache.displayType == CardItemBase.DisplayType.CardList)
		{
			var cardsParentBase = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards.Where(m => m.BaseCardId == _modelCache.BaseCardId);
				// The voice button appears if any level of this card has a voice, with sprite 0
				// when the level shown has none.
				_voice.GetComponent<UI_SpriteSwitch>().Change(string.IsNullOrEmpty(_modelCache.Voice) ? 0 : 1);
				_voice.gameObject.SetActive(cardsParentBase.Any(m => !string.IsNullOrEmpty(m.Voice)));
		}
		else
		{
			_voice.gameObject.SetActive(false);
		}

		if (_parent._dataCache.displayType == CardItemBase.DisplayType.CardList)
		{
			// Grays the illustration when this exact card id is not owned; this runs after
			// SetInformation has cleared the material.
			var userModel = SingletonMonoBehaviour<UserDataRepository>.Instance.cards.FirstOrDefault(x => x.CardId == _modelCache.CardId);
			_cardDetail.DisplayGrayScale(userModel == null);
		}

		DisplayLvButton(_parent._dataCache.displayType == CardItemBase.DisplayType.CardList);
	}
}
