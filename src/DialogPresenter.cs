/*
 * Base for modal dialogs that adds a shared dimming backdrop, a fade-and-scale animation and a
 * nullable decision that subclasses set from their buttons. Show clears the decision, and callers
 * then yield on WaitForDecide until a subclass writes Yes or No. The start hooks set the starting
 * state, the sequences animate canvas alpha, scale and backdrop alpha together, and the complete
 * hooks pin the end values.
 */
using System.Linq;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public abstract class DialogPresenter : PresenterBase
{
    protected readonly Vector3 MIN_TRANSFORM_SCALE_VALUE = Vector3.one * 0.95f;
    protected const float MIN_BACKSCREEN_ALPHA_VALUE = 0.5f;

    /// <summary>
    /// Null means undecided; the public getter reads .Value, so reading it before a decision throws
    /// InvalidOperationException.
    /// </summary>
    protected DecisionType? _decisionType;
    public DecisionType decisionType => _decisionType.Value;

    private static Image _backScreenCache;
    private static Image _backScreen
    {
        get
        {
            // Unity treats a destroyed Image as null here, so a new scene's backdrop is looked up
            // again and subscribed again; while cached, the click subscription is registered only
            // once.
            if (_backScreenCache != null) { return _backScreenCache; }
            // Scenes whose name contains the Home scene name use DialogUICanvas/PageUI/BG; every
            // other scene uses DialogUI/BG.
            if (SceneManagerHelper.ActiveSceneName.Contains(Scene.Home.ToString()))
            {
                _backScreenCache = GameObject.Find("DialogUICanvas").transform.Find("PageUI/BG")
                    .GetComponent<Image>();
            }
            else
            {
                _backScreenCache = GameObject.Find("DialogUI").transform.Find("BG")
                    .GetComponent<Image>();
            }

            // クリックイベントの登録
            _backScreenCache.OnPointerClickAsObservable().Where(_ =>
                    !SingletonMonoBehaviour<UIManager>.Instance.isUIChangingOrGuarding &&
                    SingletonMonoBehaviour<UIManager>.Instance.isDialogBackEnable)
                .Subscribe(_ => { SingletonMonoBehaviour<UIManager>.Instance.onBacked.Invoke(); })
                .AddTo(_backScreenCache);

            return _backScreenCache;
        }
    }

    public override void Show(bool withAnimation)
    {
        // Cleared before showing so WaitForDecide waits for a new answer instead of ending at once
        // on the previous one.
        _decisionType = null;
        base.Show(withAnimation);
    }

    public override void Hide(bool withAnimation)
    {
        base.Hide(withAnimation);
    }

    public virtual CustomYieldInstruction WaitForDecide()
    {
        return new WaitUntil(() => _decisionType != null);
    }

    protected override Sequence GetShowSequence()
    {
        // Fades to opaque, scales from 0.95 up to 1 and dims the backdrop to 0.5 alpha, all joined
        // to run in parallel.
        return base.GetShowSequence()
            .Append(DOTween.To(() => _cg.alpha, x => _cg.alpha = x, 1, DEFAULT_TWEEN_DURATION))
            .Join(transform.DOScale(Vector3.one, DEFAULT_TWEEN_DURATION))
            .Join(DOTween.ToAlpha(() => _backScreen.color, x => _backScreen.color = x, MIN_BACKSCREEN_ALPHA_VALUE,
                DEFAULT_TWEEN_DURATION));
    }

    protected override Sequence GetHideSequence()
    {
        return base.GetHideSequence()
            .Append(DOTween.To(() => _cg.alpha, x => _cg.alpha = x, 0, DEFAULT_TWEEN_DURATION))
            .Join(transform.DOScale(MIN_TRANSFORM_SCALE_VALUE, DEFAULT_TWEEN_DURATION))
            .Join(DOTween.ToAlpha(() => _backScreen.color, x => _backScreen.color = x, 0, DEFAULT_TWEEN_DURATION));
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();
        SetCanvasGroup(0);
        SetGameObject(true);
        // Keeps the backdrop's current alpha instead of zeroing it, so the dim tween starts from
        // whatever dimming is already there.
        SetBackScreen(_backScreen.color.a, true);
        SetTransform(MIN_TRANSFORM_SCALE_VALUE);
    }

    protected override void OnShowComplete()
    {
        base.OnShowComplete();
        SetCanvasGroup(1, true);
        SetGameObject(true);
        SetBackScreen(MIN_BACKSCREEN_ALPHA_VALUE, true);
        SetTransform(Vector3.one);
    }

    protected override void OnHideStart()
    {
        base.OnHideStart();
        SetCanvasGroup(1);
        SetGameObject(true);
        SetBackScreen(_backScreen.color.a, true);
    }

    protected override void OnHideComplete()
    {
        base.OnHideComplete();
        SetCanvasGroup(0);
        // Only the end of a hide deactivates the dialog and the backdrop.
        SetGameObject(false);
        SetBackScreen(0, false);
    }

    protected void SetTransform(Vector3 scale)
    {
        transform.localScale = scale;
    }

    private static void SetBackScreen(float alpha, bool activateGameObject)
    {
        // Color is a struct, so the whole value is replaced with r, g and b kept.
        _backScreen.color = new Color(_backScreen.color.r, _backScreen.color.g, _backScreen.color.b, alpha);
        _backScreen.gameObject.SetActive(activateGameObject);
    }
}
