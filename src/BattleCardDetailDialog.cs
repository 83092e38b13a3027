/*
 * Pops up a card's details during battle with a fade and a slight zoom, can mark the card as an
 * attack or a trigger, and hides itself three seconds after it starts showing. Open stops any
 * pending auto-close, shows the panel and fills it, and OnShowStart starts a new timer, so each
 * Open restarts the three-second window. The show and hide sequences animate alpha and scale
 * between 0.95 and 1. The show and hide callbacks set the start and end values of those animations
 * directly.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class BattleCardDetailDialog : PresenterBase
{
    [SerializeField]
    private BattleCardItemDetail _cardDetail;

    [SerializeField]
    private GameObject _attackHighlight;

    [SerializeField]
    private GameObject _triggerHighlight;

    private const float CardDetailDisplaySeconds = 3f;
    /// <summary>
    /// Handle of the running auto-close timer, kept so that Open can cancel it before a new one
    /// starts.
    /// </summary>
    private Coroutine closeCardDetailCoroutine;

    /// <summary>
    /// Scale the panel grows from when shown and shrinks to when hidden.
    /// </summary>
    private readonly Vector3 MIN_TRANSFORM_SCALE_VALUE = Vector3.one * 0.95f;

    private void Start()
    {
    }

    protected override Sequence GetShowSequence()
    {
        return base.GetShowSequence().Append(DOTween.To(() => _cg.alpha, x => _cg.alpha = x, 1.0f, DEFAULT_TWEEN_DURATION))
                                     .Join(transform.DOScale(Vector3.one, DEFAULT_TWEEN_DURATION));
    }

    protected override Sequence GetHideSequence()
    {
        return base.GetHideSequence().Append(DOTween.To(() => _cg.alpha, x => _cg.alpha = x, 0.0f, DEFAULT_TWEEN_DURATION))
                                     .Join(transform.DOScale(MIN_TRANSFORM_SCALE_VALUE, DEFAULT_TWEEN_DURATION));
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();
        // Starts transparent, non-interactive and at 95% scale, matching the values the show
        // sequence tweens away from.
        SetCanvasGroup(0.0f, false);
        SetGameObject(true);
        transform.localScale = MIN_TRANSFORM_SCALE_VALUE;
        closeCardDetailCoroutine = StartCoroutine(CloseCardDetail());
    }

    protected override void OnShowComplete()
    {
        base.OnShowComplete();
        SetCanvasGroup(1.0f, true);
        SetGameObject(true);
        transform.localScale = Vector3.one;
    }

    protected override void OnHideStart()
    {
        base.OnHideStart();
        // Stays visible but ignores input while it fades out.
        SetCanvasGroup(1.0f, false);
        SetGameObject(true);
    }

    protected override void OnHideComplete()
    {
        base.OnHideComplete();
        SetCanvasGroup(0.0f, false);
        SetGameObject(false);
    }

    private void ChangeDisplayCard(MasterCardModel model)
    {
        _cardDetail.SetInformation(model);
    }

    public void Open(MasterCardModel cardModel, bool isAttack = false, bool isTrigger = false)
    {
        if (closeCardDetailCoroutine != null)
        {
            // Without this, a timer from an earlier Open could hide a card opened later before its
            // own three seconds are up.
            StopCoroutine(closeCardDetailCoroutine);
        }
        Show(true);

        ChangeDisplayCard(cardModel);

        _attackHighlight.SetActive(isAttack);
        _triggerHighlight.SetActive(isTrigger);
    }

    /// <summary>
    /// OpenAttack lights only the attack marker and OpenTrigger only the trigger marker; a plain
    /// Open turns both off.
    /// </summary>
    public void OpenAttack(MasterCardModel cardModel)
    {
        Open(cardModel, true);
    }

    public void OpenTrigger(MasterCardModel cardModel)
    {
        Open(cardModel, false, true);
    }

    private IEnumerator CloseCardDetail()
    {
        yield return new WaitForSeconds(CardDetailDisplaySeconds);
        // Hides only if the panel is shown or still showing, so a panel that is already hidden or
        // hiding is left alone.
        if(displayState == DisplayState.Show ||
            (displayState == DisplayState.Showing))
        {
            Hide(true);
        }
    }
}
