/*
 * Base for UI panels on a CanvasGroup that track their visibility through DOTween sequences. Show
 * and Hide each build a fresh paused sequence from GetShowSequence or GetHideSequence. The OnPlay
 * and OnComplete callbacks of that sequence move displayState through Showing to Show, or through
 * Hiding to Hide. Before starting, a still-running opposite sequence is completed.
 * GetGuardDisposable turns off input until the handle it returns is disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// CanvasGroupにAttachすることを想定
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public abstract class PresenterBase : MonoBehaviour
{
    /***********************************
	 * ConstValue
	 ***********************************/
    protected const float DEFAULT_TWEEN_DURATION = 0.2f;

    /***********************************
	 * Private Params
	 ***********************************/
    private Sequence _showSeqCache;
    /// <summary>
    /// Kept only so that Show can complete a hide that is still running.
    /// </summary>
    private Sequence _hideSeqCache;
    private DisplayState _displayState;
    /// <summary>
    /// Filled lazily by the _cg property.
    /// </summary>
    private CanvasGroup _cgCache;

    // guardしていたらtrue
    // tokenりたての場合は例外的にfalse
    private bool _isGuarding = false;


    /***********************************
	 * Public Properties
	 ***********************************/
    public DisplayState displayState
    {
        get { return _displayState; }
    }

    public bool isGuarding
    {
        get { return _isGuarding; }
    }


    /***********************************
	 * Public Method
	 ***********************************/

    //基本withAnim = true
    public virtual void Show(bool withAnimation)
    {
        // A running hide is killed with completion, so OnHideComplete still runs and the state
        // reaches Hide before the show begins.
        if (_hideSeqCache != null
            && _hideSeqCache.IsPlaying()
            && !_hideSeqCache.IsComplete())
        {
            _hideSeqCache.Kill(true);
        }

        (_showSeqCache = GetShowSequence()).Play();
        // Without animation, the sequence is completed at once, so OnShowComplete sets Show right
        // away.
        if (!withAnimation)
        {
            _showSeqCache.Kill(true);
        }
    }

    public virtual void Hide(bool withAnimation)
    {
        // Mirrors Show: a running show is completed first, so its completion callback is not lost.
        if (_showSeqCache != null
            && _showSeqCache.IsPlaying()
            && !_showSeqCache.IsComplete())
        {
            _showSeqCache.Kill(true);
        }

        (_hideSeqCache = GetHideSequence()).Play();
        // Completes immediately, leaving the state at Hide.
        if (!withAnimation)
        {
            _hideSeqCache.Kill(true);
        }
    }

    /// <summary>
    /// Show前呼び出しにGuardをしてView操作させないためのもの
    /// E.G:Homeシーン呼び出される前のデータの読み込みなど
    /// ロードIconのStart()みたいな使い方は厳禁
    /// </summary>
    /// <returns></returns>
    public virtual IEnumerator OnPreShow()
    {
        yield break;
    }

    public virtual IEnumerator OnShowAwake()
    {
        yield break;
    }

    public virtual IEnumerator OnHideAwake()
    {
        yield break;
    }

    /// <summary>
    /// ボタンのGuardを入れる。Show前のロード系演出などに群生
    /// </summary>
    public IDisposable GetGuardDisposable()
    {
        // A single flag, not a count: with two guards held, disposing either one re-enables input.
        InternalGuard();
        return Disposable.Create(() => InternalUnGuard());
    }

    /***********************************
	 * Private Method
	 ***********************************/
    protected CanvasGroup _cg
    {
        // RequireComponent ensures a CanvasGroup exists on this object; it is looked up once and
        // cached.
        get { return _cgCache ?? (_cgCache = GetComponent<CanvasGroup>()); }
    }

    protected virtual Sequence GetShowSequence()
    {
        // Created paused so that Show decides when it plays. Overrides that add tweens must keep
        // these callbacks, or displayState stops updating.
        return DOTween.Sequence()
                      .OnPlay(() => OnShowStart())
                      .OnComplete(() => OnShowComplete())
                      .Pause();
    }

    protected virtual Sequence GetHideSequence()
    {
        return DOTween.Sequence()
                      .OnPlay(() => OnHideStart())
                      .OnComplete(() => OnHideComplete())
                      .Pause();
    }

    /// <summary>
    /// Overrides must call the base method to keep displayState in step.
    /// </summary>
    protected virtual void OnShowStart()
    {
        _displayState = DisplayState.Showing;
    }

    protected virtual void OnShowComplete()
    {
        _displayState = DisplayState.Show;
    }

    protected virtual void OnHideStart()
    {
        _displayState = DisplayState.Hiding;
    }

    protected virtual void OnHideComplete()
    {
        _displayState = DisplayState.Hide;
    }


    /// <summary>
    /// 手動でCanvasGroupを設定する
    /// 共通処理に入れてもTweenたちとの競合しか起こらないので運用で。状態ベース
    /// </summary>
    /// <param name="alpha"></param>
    /// <param name="interactable"></param>
    protected void SetCanvasGroup(float alpha, bool interactable = false)
    {
        _cg.alpha = alpha;
        _cg.interactable = interactable;
    }

    /// <summary>
    /// 普通の有効化無効化
    /// </summary>
    /// <param name="activate"></param>
    protected void SetGameObject(bool activate)
    {
        gameObject.SetActive(activate);
    }

    // projectのInterlockedで置き換えてもいいくらい簡易処理
    private void InternalGuard()
    {
        _isGuarding = true;
        // Only interactable is changed; alpha and blocksRaycasts stay as they are.
        _cg.interactable = false;
    }

    // projectのInterlockedで置き換えてもいいくらい簡易処理
    private void InternalUnGuard()
    {
        _isGuarding = false;
        // Turns input back on even if the panel had it off before the guard.
        _cg.interactable = true;
    }
}
