/*
 * Runs the lesson list page. Before showing, it fetches lessons and keeps only those with a
 * nonzero Status in the repository, and that count sizes the infinite scroll. While shown, it
 * displays the "Jun_1" Live2D model with partner 6; on hide it restores the model of the user's
 * current costume and partner. Starting a lesson stores its id and a derived tutorial key, then
 * runs the lesson battle, whose callback loads the battle scene and starts looping BGM.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using Assets;
using Battle;
using UnityEngine.SceneManagement;
using UniRx;

public class SoloLessonPage
	: PagePresenter,
		IRightNavigationParts,
		IHelpParts,
		ILowerSubTitleParts,
		IBackButton,
		IBgEffect
{
	[SerializeField]
	InfiniteScrollEx _scroll;

	/// <summary>
	/// Wraps the L2DDraw.Load coroutine in an observable and waits until that observable completes,
	/// so callers can yield on the model load.
	/// </summary>
	private IEnumerator DisplayModelTask(string inCharName, int inPartnerID)
	{
		yield return Observable.FromCoroutine<string>((observer, cancellationToken) =>
			SingletonMonoBehaviour<L2DDraw>.Instance.Load(inCharName, inPartnerID, observer, cancellationToken))
			.StartAsCoroutine();
	}

	/// <summary>
	/// レッスン開始
	/// </summary>
	/// <param name="model">レッスンModel</param>
	public void StartLesson(LessonModel model)
	{
		SingletonMonoBehaviour<UserDataRepository>.Instance.lessonId = model.LessonId;
		// The D3 format pads to at least three digits, so LessonId 7 gives "lesson_007" and
		// LessonId 1234 gives "lesson_1234".
		SingletonMonoBehaviour<UserDataRepository>.Instance.tutorialKey = string.Format("lesson_{0:D3}",model.LessonId);
		StartCoroutine(
			SingletonMonoBehaviour<BattleStarter>
				.Instance.StartLessonBattle(model.LessonId, LessonBattleCallback,BattleType.CPU_LESSON));
	}

	private void LessonBattleCallback()
	{
		// The BGM call comes right after LoadScene; the second argument true is passed as the loop
		// flag.
		SceneManager.LoadScene(Scene.Battle.ToString());
		SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayBgm("BGM_19",true);
	}

	public override IEnumerator OnPreShow()
	{
		var api = ObservableClient.Get<LessonResponse>("lesson", true);
		yield return api;
		// The dialog handler runs before the error check, and on an error lessonModel keeps
		// whatever value it had before.
		yield return  ObservableClient.DialogHandler(api);
		if (api.HasError)
		{
			yield break;
		}

		SingletonMonoBehaviour<UserDataRepository>.Instance.lessonModel =
			api.Result.Lesson.Where(x => x.Status != 0).ToArray();
	}

	public override IEnumerator OnShowAwake()
	{
		yield return DisplayModelTask("Jun_1", 6);
		// One frame end is waited after the model load before the crossfade is applied.
		yield return new WaitForEndOfFrame();
		SingletonMonoBehaviour<L2DCrossFade>.Instance.CrossFadeDirect(false);
	}

	protected override void OnShowStart()
	{
		base.OnShowStart();
		SingletonMonoBehaviour<UserDataRepository>.Instance.ResetQuestData();
		// The item count depends on OnPreShow having filled lessonModel first, and the scroll
		// position is reset after the refresh.
		_scroll.RefreshItems(SingletonMonoBehaviour<UserDataRepository>.Instance.lessonModel.Count());
		_scroll.ResetNormalizedPosition();
	}

	protected override void OnHideStart()
	{
		base.OnHideStart();
	}

	public override IEnumerator OnHideAwake()
	{
		// The model shown on hide is built from the Live2dPath of the current costume's master and
		// the common PartnerId.
		yield return DisplayModelTask(
			SingletonMonoBehaviour<UserDataRepository>.Instance.common.GetCostumeMaster().Live2dPath,
			SingletonMonoBehaviour<UserDataRepository>.Instance.common.PartnerId);
	}

	string IRightNavigationParts.GetTitle()
	{
		return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Lesson");
	}

	void IHelpParts.OnHelp()
	{
		Application.OpenURL("http://help.example/webview/help/solo.html#sub03");
	}

	string ILowerSubTitleParts.GetSubTitle()
	{
		return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("SubTitle_Lesson");
	}

	void IBackButton.OnBack()
	{
		SingletonMonoBehaviour<UIManager>.Instance.HidePage();
	}

	BgEffectParts.ColorCategory IBgEffect.GetBgColor()
	{
		return BgEffectParts.ColorCategory.LightGreen;
	}
}
