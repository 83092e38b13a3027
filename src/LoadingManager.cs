/*
 * Shows a loading overlay by fading a CanvasGroup in and spinning a bar, with a count so
 * overlapping loads share one overlay. Each GetLoadingDisposable call shows the overlay and
 * returns a disposable that hides it, and the overlay fades out only when the count falls to zero;
 * Hide forces it out at once.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UniRx;

public class LoadingManager : SingletonMonoBehaviour<LoadingManager>
{
    [SerializeField]
    private CanvasGroup _cg;
    [SerializeField]
    private Transform _bar;

    /// <summary>
    /// Number of outstanding shows; e.g. two disposables give 2, the first dispose leaves 1 and the
    /// overlay stays, and the second reaches 0 and fades out.
    /// </summary>
    private int _displayCount;

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(this.gameObject);

    }

    // Use this for initialization
    private void Start()
    {
    }

    private Sequence _playingSequence;
    private Tween _playingLoopTween;

    private void InternalShow()
    {
        _displayCount++;

        // Only the first show animates: a 0.1 s fade-in, then the bar turns -360 degrees every
        // second in an endless loop.
        if (_displayCount == 1)
        {
            ResetPlayingTweens();
            _cg.alpha = 0.0f;

            _playingSequence = DOTween.Sequence()
                .Append(
                    DOTween.To(
                        () => _cg.alpha,
                        x => _cg.alpha = x,
                        1.0f,
                    0.1f
                    )
                ).AppendCallback(() =>
                {
                    _playingLoopTween = _bar.DORotate(new Vector3(0, 0, -360.0f), 1.0f, RotateMode.FastBeyond360)
                    .SetLoops(-1, LoopType.Incremental)
                    .SetEase(Ease.Linear)
                    .Play();
                }).OnStart(() =>
                {
                    _cg.gameObject.SetActive(true);
                });
        }
    }

    private void InternalHide()
    {
        _displayCount = Math.Max(0, _displayCount - 1);

        // Uses <= so extra hides still fade out; the count stops at zero, so a later show
        // always fades in again.
        if (_displayCount <= 0)
        {
            ResetPlayingTweens();
            _playingSequence = DOTween.Sequence()
                .Append(
                    DOTween.To(
                        () => _cg.alpha,
                        x => _cg.alpha = x,
                        0.0f,
                    0.1f
                    )
                )
                .OnComplete(() =>
                {
                    _cg.gameObject.SetActive(false);
                });
        }
    }

    private void ResetPlayingTweens()
    {
        // Kill(true) completes a running tween before killing it, so an interrupted fade jumps to
        // its end value first.
        if (_playingSequence != null && _playingSequence.IsPlaying())
        {
            _playingSequence.Kill(true);
        }

        if (_playingLoopTween != null && _playingLoopTween.IsPlaying())
        {
            _playingLoopTween.Kill(true);
        }
    }

    public IDisposable GetLoadingDisposable()
    {
        InternalShow();
        return Disposable.Create(InternalHide);
    }

    public void Hide()
    {
        // With the count at zero, later disposal of outstanding handles stays at zero through
        // Math.Max and only reruns the fade-out.
        _displayCount = 0;
        ResetPlayingTweens();
        _playingSequence = DOTween.Sequence()
            .Append(
                DOTween.To(
                    () => _cg.alpha,
                    x => _cg.alpha = x,
                    0.0f,
                0.1f
                )
            )
            .OnComplete(() =>
            {
                _cg.gameObject.SetActive(false);
            });
    }
}
