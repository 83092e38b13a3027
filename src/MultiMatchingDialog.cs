/*
 * Shows the waiting screen while a battle match is being found. On show it fills in the player's
 * own partner image and leader card, hides the opponent panel, and fades in a canvas group whose
 * bar spins without end. MatchingSuccess receives the opponent's partner id and leader card id;
 * once both are found in master data, the waiting overlay fades out and the opponent panel
 * appears. Cancelling, by button or back key, starts the BattleStarter cancel coroutine that
 * matches _matchingType and fades the overlay at once; the dialog itself is hidden in that
 * coroutine's callback. Show and hide share _playingSequence and _playingLoopTween, and each stops
 * the running tweens before starting its own.
 */
using System;
using System.Linq;
using Battle;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MultiMatchingDialog : DialogPresenter, IBackButton
{
    [SerializeField]
    private Button _cancel;

    [SerializeField]
    private GameObject _enemyInfo;

    [SerializeField]
    private Image _myChara;

    [SerializeField]
    private Image _enemyChara;

    [SerializeField]
    private CardItemDeformed _myLeaderCard;

    [SerializeField]
    private CardItemDeformed _enemyLeaderCard;

    [SerializeField]
    private CanvasGroup _cg;

    [SerializeField]
    private Transform _bar;

    /// <summary>
    /// Fade sequence the dialog currently owns; InternalShow and InternalHide replace it on every
    /// call.
    /// </summary>
    private Sequence _playingSequence;
    /// <summary>
    /// Endless rotation of _bar, started when the fade-in ends; it stops only when
    /// ResetPlayingTweens kills it.
    /// </summary>
    private Tween _playingLoopTween;

    public enum MatchingType
    {
        RankMatch,
        FriendMatch,
        RoomMatch
    }

    /// <summary>
    /// Chooses which BattleStarter cancel coroutine OnCancel runs; nothing here assigns it, so it
    /// is set from outside.
    /// </summary>
    public MatchingType _matchingType;

    private void Start()
    {
        // キャンセルボタン
        _cancel.OnClickAsObservable().Subscribe(_ => { OnCancel(); }).AddTo(gameObject);
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();
        // The opponent panel stays hidden until MatchingSuccess finds both the partner and the
        // card.
        _enemyInfo.SetActive(false);
        // Subscribe with no handler only starts the texture load; InternalShow runs without
        // waiting for the image to arrive.
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(
                SingletonMonoBehaviour<UserDataRepository>.Instance.common.GetPartnerMaster().ImgPath, ImageSize.M, _myChara)
            .Subscribe();
        _myLeaderCard.SetImformation(SingletonMonoBehaviour<UserDataRepository>.Instance.common.GetLeaderCardMaster());
        InternalShow();
    }

    public void MatchingSuccess(int partnerId, int leaderCardId)
    {
        // FirstOrDefault gives null for an unknown id, so each half of the opponent display is
        // filled only when its master row exists.
        var partner = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterPartners
            .FirstOrDefault(x => x.Id == partnerId);
        if (partner != null)
        {
            SingletonMonoBehaviour<AssetLoader>.Instance
                .SetTextureAsObservable(partner.ImgPath, ImageSize.M, _enemyChara).Subscribe();
        }

        var card = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards
            .FirstOrDefault(x => x.CardId == leaderCardId);
        if (card != null)
        {
            _enemyLeaderCard.SetImformation(card);
        }

        // The overlay goes away only when both lookups succeed. If either id is missing, the
        // spinner keeps running and the opponent panel stays hidden.
        if (partner != null && card != null)
        {
            InternalHide();
            _enemyInfo.SetActive(true);
        }
    }

    private void OnCancel()
    {
        // The decision is set before the cancel request starts, so anything reading _decisionType
        // after the hide sees No.
        _decisionType = DecisionType.No;

        // A value outside the three cases starts no coroutine, so HideDialog is never reached,
        // though the overlay below still fades.
        switch (_matchingType)
        {
            case MatchingType.RankMatch:
                StartCoroutine(SingletonMonoBehaviour<BattleStarter>.Instance.CancelRankMatchBattleMatching(()=>
                {
                    SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
                }));
                break;
            case MatchingType.FriendMatch:
                StartCoroutine(SingletonMonoBehaviour<BattleStarter>.Instance.CancelFriendMatchBattleMatching(()=>
                {
                    SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
                }));
                break;
            case MatchingType.RoomMatch:
                StartCoroutine(SingletonMonoBehaviour<BattleStarter>.Instance.CancelRoomMatchBattleMatching(()=>
                {
                    SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
                }));
                break;
        }
        // This runs right away, not in the callback, so the overlay fades while the cancel
        // coroutine is still running.
        InternalHide();
    }

    void IBackButton.OnBack()
    {
        OnCancel();
    }

    private void InternalShow()
    {
        ResetPlayingTweens();

        // Alpha is reset to 0 first, so the 0.1 s fade always starts from fully transparent, even
        // after a hide was cut off midway.
        _cg.alpha = 0f;
        _playingSequence = DOTween.Sequence()
            .Append(DOTween.To(() => _cg.alpha, x => _cg.alpha = x, 1f, 0.1f))
            .AppendCallback(() =>
            {
                // Incremental loops of -360 degrees per second with linear ease give a steady
                // clockwise spin that never ends on its own.
                _playingLoopTween = _bar.DORotate(new Vector3(0f, 0f, -360f), 1f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear)
                .Play();
            })
            .OnStart(() =>
            {
                // OnStart reactivates the canvas object that InternalHide's completion may have
                // switched off.
                _cg.gameObject.SetActive(true);
            });
    }
    private void InternalHide()
    {
        ResetPlayingTweens();

        _playingSequence = DOTween.Sequence()
            .Append(DOTween.To(() => _cg.alpha, x => _cg.alpha = x, 0f, 0.1f))
            .OnComplete(() =>
            {
                // The object is switched off only after the fade finishes. Killing this sequence
                // with Kill(true) completes it, which still runs this callback.
                _cg.gameObject.SetActive(false);
            });
    }

    private void ResetPlayingTweens()
    {
        // Only playing tweens are killed; paused or finished ones are left alone. Kill(true) jumps
        // a tween to its end state first, so a cut-off fade-in lands at alpha 1 before the next
        // tween starts.
        if ( _playingSequence != null &&_playingSequence.IsPlaying() )
        {
            _playingSequence.Kill(true);
        }
        if ( _playingLoopTween != null &&_playingLoopTween.IsPlaying() )
        {
            _playingLoopTween.Kill(true);
        }
    }
}
