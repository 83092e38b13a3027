/*
 * Card view inside a scroll list. A click opens the card's detail dialog or its powerup page. Drag
 * and scroll gestures on the card go on to the parent scroll view, so the list still scrolls when
 * a gesture starts on a card.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardItemScrollable : CardItemBase
{
    [SerializeField]
    protected ScrollRect _parentScroll = null;
    [SerializeField]
    protected Button _button;

    protected bool _draging = false;

    /// <summary>
    /// Base Start runs first; then each trigger stream is passed on only while _draging is false
    /// and a scroll view is set.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        _button.OnClickAsObservable().Subscribe(_ => OnPointerClick()).AddTo(gameObject);
        _trigger.OnBeginDragAsObservable().Where(_ => !_draging && _parentScroll != null).Subscribe(x =>
        {
            // The button is off for the length of the scroll drag, so the release raises no click.
            _button.enabled = false;
            _parentScroll.OnBeginDrag(x);
        });
        _trigger.OnDragAsObservable().Where(_ => !_draging && _parentScroll != null).Subscribe(x =>
        {
            _parentScroll.OnDrag(x);
        });
        _trigger.OnEndDragAsObservable().Where(_ => !_draging && _parentScroll != null).Subscribe(x =>
        {
            _button.enabled = true;
            _parentScroll.OnEndDrag(x);
        });
        _trigger.OnScrollAsObservable().Where(_ => !_draging && _parentScroll != null).Subscribe(x =>
        {
            _parentScroll.OnScroll(x);
        });
    }
    protected virtual void OnPointerClick()
    {
        if (_displayTypeCache == DisplayType.CardPowerupList)
        {
            // The owned count is lowered on the model itself before the model is handed to the
            // powerup page.
            evolutionsModel.Num--;
            SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.CardPowerup, true, new CardCardPowerupPageData { eCardModel = evolutionsModel });
        }
        else
        {
            SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.CardDetail, new CardDetailDialogData
            {
                displayType = _displayTypeCache,
                cardMaster = masterModel
            }, false);
        }
    }
}
