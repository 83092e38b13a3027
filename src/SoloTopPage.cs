/*
 * Solo mode hub page whose five buttons each open a solo sub-page through UIManager. Every time it
 * is shown, it clears the repository's quest data and sets isBattleResult to true. Going back
 * hides the page, clears quest data again and sets isBattleResult to false.
 */
using UnityEngine;
using UniRx;

public class SoloTopPage : PagePresenter, IRightNavigationParts, IHelpParts, IBackButton, IBgEffect
{
	#region Variable SerializeFields
	[SerializeField] private UI_ButtonWithHelp _storyMain = null;
	[SerializeField] private UI_ButtonWithHelp _storyPartner = null;
	[SerializeField] private UI_ButtonWithHelp _lesson;
	[SerializeField] private UI_ButtonWithHelp _aiBattle = null;
	[SerializeField] private UI_ButtonWithHelp _partner = null;
	#endregion

	#region MonoBehaviour Methods
	void Start()
	{
		// Each subscription is disposed with this GameObject through AddTo.
		_storyMain.button.OnClickAsObservable().Subscribe(_ =>
		{
			SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.SoloMainStory);
		}).AddTo(gameObject);
		_storyPartner.button.OnClickAsObservable().Subscribe(_ =>
		{
			SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.SoloPartnerStory);
		}).AddTo(gameObject);
		_lesson.button.OnClickAsObservable().Subscribe(_ =>
			{
				SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.SoloLesson);
			}).AddTo(gameObject);
		_aiBattle.button.OnClickAsObservable().Subscribe(_ =>
		{
			SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.SoloAiBattle);
		}).AddTo(gameObject);
		_partner.button.OnClickAsObservable().Subscribe(_ =>
		{
			SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.SoloPartner);
		}).AddTo(gameObject);
	}
	#endregion

	#region PagePresenter Methods
	protected override void OnShowStart ()
	{
		base.OnShowStart ();
		// Clearing on every show means quest data from a story or battle visited earlier does not
		// carry over when the player returns here.
		SingletonMonoBehaviour<UserDataRepository>.Instance.ResetQuestData ();
		SingletonMonoBehaviour<UserDataRepository>.Instance.isBattleResult = true;
	}
	#endregion

	#region IRightNavigationParts Methods
	string IRightNavigationParts.GetTitle()
	{
		return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Solo");
	}
	#endregion

	#region IHelpParts Methods
	void IHelpParts.OnHelp()
	{
		Application.OpenURL("http://game-help.example/webview/help/solo.html");
	}
	#endregion

	#region IBackButton Methods
	void IBackButton.OnBack()
	{
		// The page is hidden first; the reset and the flag change then apply to whatever page
		// comes next.
		SingletonMonoBehaviour<UIManager>.Instance.HidePage();
		SingletonMonoBehaviour<UserDataRepository>.Instance.ResetQuestData ();
		SingletonMonoBehaviour<UserDataRepository>.Instance.isBattleResult = false;
	}
	#endregion

	#region IBgEffect Methods
	BgEffectParts.ColorCategory IBgEffect.GetBgColor ()
	{
		return BgEffectParts.ColorCategory.LightGreen;
	}
	#endregion
}
