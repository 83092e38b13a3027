/*
 * Gives every page a fade: the show and hide sequences append a tween of the canvas group alpha to
 * 1 or 0 over DEFAULT_TWEEN_DURATION after the base steps. A page starts showing active at alpha 0
 * and ends at 1, starts hiding at alpha 1, and is deactivated only once the hide completes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// ページPresenter
/// </summary>
public abstract class PagePresenter : PresenterBase
{
	#region フェードの処理
	protected override Sequence GetShowSequence()
	{
		return base.GetShowSequence()
			.Append(DOTween.To(() => _cg.alpha, x => _cg.alpha = x, 1f, DEFAULT_TWEEN_DURATION));
	}

	protected override Sequence GetHideSequence()
	{
		return base.GetHideSequence()
			.Append(DOTween.To(() => _cg.alpha, x => _cg.alpha = x, 0f, DEFAULT_TWEEN_DURATION));
	}
	#endregion

	protected override void OnShowStart()
	{
		base.OnShowStart();
		SetCanvasGroup(0f);
		SetGameObject(true);
	}
	protected override void OnShowComplete()
	{
		base.OnShowComplete();
		SetCanvasGroup(1f, true);
		SetGameObject(true);
	}

	protected override void OnHideStart()
	{
		base.OnHideStart();
		SetCanvasGroup(1f);
		SetGameObject(true);
	}

	protected override void OnHideComplete()
	{
		base.OnHideComplete();
		SetCanvasGroup(0f, false);
		SetGameObject(false);
	}
}
