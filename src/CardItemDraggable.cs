/*
 * Lets a card in a scrolling list be dragged out as a floating copy, while other gestures keep
 * scrolling the parent list. Pointer down stores the event, and begin drag measures the angle
 * between the press-to-current vector and straight up. A card drag starts only in the direction
 * the display type allows. While a card drag runs, moves go to the copy instead of the scroll
 * view. Pointer up ends it, restores the card and destroys the copy. A click opens the detail
 * dialog, whose callback moves the card into or out of the deck.
 */
using DG.Tweening;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardItemDraggable : CardItemScrollable, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Chooses which drag direction starts a card drag and what the detail dialog's callback does;
    /// None follows the Powerup rule.
    /// </summary>
    public enum OpenDisplayType
    {
        DeckEditIn,
        DeckEditOut,
        Powerup,
        None,
    }

    [SerializeField]
    private OpenDisplayType _openDisplayType;
    [SerializeField]
    private GameObject _parent;
    [SerializeField]
    private GameObject _droppableItemProto;
    /// <summary>
    /// Largest angle from straight up, in degrees, for an upward drag; a downward drag needs more
    /// than twice this.
    /// </summary>
    [SerializeField]
    private float _upBasedBeginDragDegree = 60.0f;
    /// <summary>
    /// Least pointer travel from the press point; it is squared and compared with the drag vector's
    /// squared length.
    /// </summary>
    [SerializeField]
    private float _upBasedBeginDragDistance = 10.0f;

    private const double LONG_PRESS_DCISION_TIME = 0.1;

    /// <summary>
    /// Event of the current press, set on pointer down and cleared on pointer up of the same
    /// pointer; begin drag reads its press and current positions.
    /// </summary>
    private PointerEventData _upDragPointerEventData = null;

    /// <summary>
    /// Event of the pointer that started a card drag; null while no card drag runs, and used to
    /// ignore other pointers.
    /// </summary>
    private PointerEventData _pointerEventData;

    /// <summary>
    /// Static, so shared by every instance: there is one drag copy at a time, and any instance's
    /// OnDisable destroys it.
    /// </summary>
    public static GameObject droppableItem;
    /// <summary>
    /// The card object that the current drag copy was made from.
    /// </summary>
    public static GameObject droppableItemBase;

    /// <summary>
    /// Replaces the inherited Start without calling it, so only the click subscription is made;
    /// drag events reach the scroll view through the handler methods below.
    /// </summary>
    protected override void Start()
    {
        _button.OnClickAsObservable().Subscribe(_ => OnPointerClick()).AddTo(gameObject);
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        _upDragPointerEventData = eventData;
    }
    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        if (_upDragPointerEventData != null && _upDragPointerEventData.pointerId == eventData.pointerId)
        {
            _upDragPointerEventData = null;
        }
        // The card drag ends on pointer up; EndDrag returns at once unless this pointer started
        // one.
        EndDrag(eventData);
    }

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        // Disabled so the button raises no click during the drag; OnEndDrag enables it again.
        _button.enabled = false;
        // The scroll view is always told a drag began, so it can scroll if no card drag starts.
        if (_parentScroll != null)
        {
            _parentScroll.OnBeginDrag(eventData);
        }

        // Example: dragging straight up gives cos 1 and 0 degrees, sideways gives 90 and straight
        // down 180. With no movement the normalized vector is zero and gives 90 degrees, but the
        // distance check then fails.
        var dir = _upDragPointerEventData.position - _upDragPointerEventData.pressPosition;    //ドラッグを始めた場所から今どこにいるか
        var dis = dir.sqrMagnitude; //距離
        var cos = Vector2.Dot(dir.normalized, Vector2.up);  //方向から上と合っているかを調べる向きに垂直だったら0
        var rad = Mathf.Acos(cos);  //何度ずれているか求める
        var deg = rad * Mathf.Rad2Deg;

        switch (_openDisplayType)
        {
            case OpenDisplayType.DeckEditIn:
                // With the defaults the drag must be within 60 degrees of up and more than 10
                // units from the press point (squared length over 100).
                if (deg < _upBasedBeginDragDegree && dis > (_upBasedBeginDragDistance * _upBasedBeginDragDistance))
                {
                    StartDrag(_upDragPointerEventData);
                }
                break;
            case OpenDisplayType.DeckEditOut:
                // With the defaults the drag must be more than 120 degrees from up, that is within
                // 60 degrees of straight down.
                if (deg > (_upBasedBeginDragDegree * 2.0f) && dis > (_upBasedBeginDragDistance * _upBasedBeginDragDistance))
                {
                    StartDrag(_upDragPointerEventData);
                }
                break;
            // None shares the Powerup rule through the default label.
            default:
            case OpenDisplayType.Powerup:
                if (deg < _upBasedBeginDragDegree && dis > (_upBasedBeginDragDistance * _upBasedBeginDragDistance))
                {
                    StartDrag(_upDragPointerEventData);
                }
                break;
        }
    }
    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        // Once this pointer owns a card drag, moves only move the copy and the scroll view stays
        // put.
        var isStarted = UpdateDrag(eventData);
        if (isStarted == false && _parentScroll != null)
        {
            _parentScroll.OnDrag(eventData);
        }
    }
    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        _button.enabled = true;
        if (_parentScroll != null)
        {
            _parentScroll.OnEndDrag(eventData);
        }
    }

    /// <summary>
    /// Records the pointer and then either hides the source card for deck editing or marks it as
    /// the powerup base. It then creates the floating copy at the card's position, filled for the
    /// current display type.
    /// </summary>
    private void StartDrag(PointerEventData eventData)
    {
        _pointerEventData = eventData;

        if (_openDisplayType != OpenDisplayType.Powerup)
        {
            // For deck editing the card is hidden only if this was its last copy; see SetDisplay.
            SetDisplay(false, SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.LeaderCardId);
        }
        else if(evolutionsModel.isSelected)
        {
            // A powerup card that is already selected gets no copy, but the pointer stays
            // recorded, so later moves still skip the scroll view and pointer up still runs
            // EndDrag.
            return;
        }
        else
        {
            // Tells the page which card is being dragged as the powerup base.
            _parent.GetComponent<CardPowerupPage>().CardItemBaseIndex = evolutionsModelIndex;
        }

        droppableItemBase = gameObject;
        // Cloned under the prototype's parent so it sits in the same container; it is activated
        // only after its data is set.
        droppableItem = Instantiate(_droppableItemProto, _droppableItemProto.transform.parent);
        droppableItem.transform.position = transform.position;
        if (_openDisplayType != OpenDisplayType.Powerup)
        {
            droppableItem.GetComponent<CardItemBase>().SetInformation(userModel, DisplayType.DeckEditDroppable, SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.LeaderCardId);
        }
        else
        {
            droppableItem.GetComponent<CardItemBase>().SetInformation(evolutionsModel, DisplayType.CardPowerupDroppable);
        }
        droppableItem.SetActive(true);
    }
    /// <summary>
    /// Returns true when this pointer owns the card drag, after moving the copy to the pointer;
    /// false tells OnDrag to scroll the list instead.
    /// </summary>
    private bool UpdateDrag(PointerEventData eventData)
    {
        if (_pointerEventData == null || _pointerEventData.pointerId != eventData.pointerId)
        {
            return false;
        }

        //マウス座標の取得
        Vector3 tpos = Vector2.zero;
        // Converts the screen position to a world point on the plane of this card's rect, seen
        // through the main camera, so the copy follows the pointer in the card's own space.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(GetComponent<RectTransform>() //このカードのRectTransform
                                              , eventData.position                     //ポインタの位置
                                              , Camera.main                             //UIの描画に使用するカメラ
                                              , out tpos);                              //出力先
        if (droppableItem != null)
            droppableItem.transform.position = tpos;

        return true;
    }
    /// <summary>
    /// Only the pointer that started the drag can end it. The card is shown again, the shared copy
    /// is destroyed at once, and the pointer is cleared so later moves scroll again.
    /// </summary>
    private void EndDrag(PointerEventData eventData)
    {
        if (_pointerEventData == null || _pointerEventData.pointerId != eventData.pointerId)
        {
            return;
        }

        if (_openDisplayType != OpenDisplayType.Powerup)
        {
            SetDisplay(true, SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.LeaderCardId);
        }
        DestroyImmediate(droppableItem);
        _pointerEventData = null;
    }

    /// <summary>
    /// Hides the card only when asked to and when exactly one copy is owned; with Num 3 a drag
    /// leaves it visible because copies remain. Every other call shows it.
    /// </summary>
    protected override void SetDisplay(bool enable, int leaderCardId)
    {
        if (!enable && userModel.Num == 1)
        {
            base.SetDisplay(false, leaderCardId);
        }
        else
        {
            base.SetDisplay(true, leaderCardId);
        }
    }
    /// <summary>
    /// The dialog gets the open type, and its callback receives the chosen card id. For DeckEditIn
    /// it moves the card into the deck and for DeckEditOut back to the list; Powerup and None do
    /// nothing there.
    /// </summary>
    protected override void OnPointerClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.CardDetail, new CardDetailDialogData
        {
            displayType = _displayTypeCache,
            cardMaster = masterModel,
            openDisplayType = _openDisplayType,
            callback = (cardId) =>
            {
                switch (_openDisplayType)
                {
                    case OpenDisplayType.DeckEditIn:
                        _parent.GetComponent<DeckEditPage>().OnDropDeck(cardId);
                        break;
                    case OpenDisplayType.DeckEditOut:
                        _parent.GetComponent<DeckEditPage>().OnDropList(cardId);
                        break;
                }
            },
        }, false);
    }

    /// <summary>
    /// Destroys the shared drag copy whenever a card item is disabled, so no floating copy outlives
    /// it.
    /// </summary>
    private void OnDisable()
    {
        if (droppableItem != null)
        {
            DestroyImmediate(droppableItem);
        }
    }
}
