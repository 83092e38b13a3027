/*
 * Slides a UI element off screen and fades it out when entering full screen, then brings it back
 * on rewind. Start records the resting local position. GetSequence moves the element 100 units
 * toward the edge chosen by _positionCategory while fading the CanvasGroup to 0, and deactivates
 * it at the end. GetSequenceRewind reactivates it first, then moves it back to the recorded
 * position while fading to 1.
 */
using UnityEngine;
using DG.Tweening;


[RequireComponent(typeof(CanvasGroup))]
public class UI_FullScreenUIHelper : UI_FullScreenHelperBase
{

    // 内部クラス

    public enum PositionCategory
    {
        Top,
        Bottom,
        Left,
        Right,
    }

    // フィールド

    [SerializeField]
    PositionCategory _positionCategory;

    [SerializeField]
    CanvasGroup _cg;

    Vector3 _localPositionCache;
    const float LOCAL_POSITION_DIFF_VALUE = 100f;

    // Unityイベント

	void Start ()
    {
        // Start must run before a sequence is built. Otherwise the cached position is still zero
        // and the element moves relative to the origin.
        _localPositionCache = transform.localPosition;
    }

    // プライベートメソッド

    Tween GetLocalMoveTween()
    {
        // Example: Top with a resting position of (0, 200) targets (0, 300), and Left with (50, 0)
        // targets (-50, 0).
        switch(_positionCategory)
        {
            case PositionCategory.Top:
                return transform.DOLocalMove(_localPositionCache + new Vector3(0, LOCAL_POSITION_DIFF_VALUE), DURATION_VALUE);
            case PositionCategory.Bottom:
                return transform.DOLocalMove(_localPositionCache + new Vector3(0, -LOCAL_POSITION_DIFF_VALUE), DURATION_VALUE);
            case PositionCategory.Left:
                return transform.DOLocalMove(_localPositionCache + new Vector3(-LOCAL_POSITION_DIFF_VALUE, 0), DURATION_VALUE);
            // Any value outside the four named ones falls through to Right.
            default:
            case PositionCategory.Right:
                return transform.DOLocalMove(_localPositionCache + new Vector3(LOCAL_POSITION_DIFF_VALUE, 0), DURATION_VALUE);
        }
    }

    Tween GetLocalMoveTweenRewind()
    {
        return transform.DOLocalMove(_localPositionCache, DURATION_VALUE);
    }

    Tween GetAlphaTween(bool enable)
    {
        // Animates the CanvasGroup alpha through getter and setter lambdas, so the starting value
        // is read from the group when the tween runs.
        return DOTween.To(() => _cg.alpha, x => _cg.alpha = x, enable ? 1f : 0f, DURATION_VALUE);
    }

    // パブリックメソッド

    public override Sequence GetSequence()
    {
        var sequence = base.GetSequence();
        var moveTween = GetLocalMoveTween();
        var alpha = GetAlphaTween(false);
        // The object is deactivated only after both tweens finish, so the fade stays visible.
        sequence.Append(moveTween).Join(alpha).OnComplete(() =>
         {
             gameObject.SetActive(false);
         });
        return sequence;
    }

    public override Sequence GetSequenceRewind()
    {
        var sequence = base.GetSequenceRewind();
        var moveTween = GetLocalMoveTweenRewind();
        var alpha = GetAlphaTween(true);
        // OnStart activates the object as the sequence begins, because an inactive object would
        // not be seen while it moves back and fades in.
        sequence.Append(moveTween).Join(alpha).OnStart(() =>
         {
             gameObject.SetActive(true);
         });
        return sequence;
    }
}
