/*
 * Scroll row for one present box entry, filled from displayingPresents[index]. State 1 marks a
 * present that can still be received: the receive-limit label shows ReceiptDt and the receive
 * button appears. Any other state shows the received time taken from UpdatedAt and hides the
 * button. The button runs PresentBoxPage.Receive as a coroutine with the cached model.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class PresentBoxItem : MonoBehaviour, IScrollItem
{
    [SerializeField]
    private Button _receive;

    [SerializeField]
    private Text _itemtext;

    [SerializeField]
    private Text _message;

    [SerializeField]
    private Text _limitTitle;

    [SerializeField]
    private Text _limit;

    [SerializeField]
    private Image _item;

    [SerializeField]
    private PresentBoxPage _presentPage;

    private UserPresentBoxModel _modelCache;

    private void Start()
    {
        _receive.OnClickAsObservable()
                .Subscribe(_ => StartCoroutine(_presentPage.Receive(_modelCache)))
                .AddTo(gameObject);
    }

    public void UpdateItem(int index)
    {
        _modelCache = UserDataRepository.Instance.displayingPresents[index];
        // Name "Gem" with Num 5 gives "Gemx5", with no space before the x.
        _itemtext.text = string.Format("{0}x{1}", _modelCache.ItemName, _modelCache.Num);
        _message.text = _modelCache.Text;
        if(_modelCache.State == 1)
        {
            _limitTitle.text = LangaugeManager.Instance.LocalizeText("PresentBoxText_ReceiveLimit");
            // The limit is shown as a two-digit month, day, 24-hour hour and minute in the
            // device's local time.
            _limit.text = string.Format("{0:MM/dd HH:mm}", GetDateTimeOffset(_modelCache.ReceiptDt));
        }
        else
        {
            _limitTitle.text = LangaugeManager.Instance.LocalizeText("PresentBoxText_ReceivedTime");
            _limit.text = string.Format("{0:MM/dd HH:mm}", GetDateTimeOffset(_modelCache.UpdatedAt));
        }
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_item, _modelCache.ItemType, _modelCache.ItemId).Subscribe();
        _receive.gameObject.SetActive(_modelCache.State == 1);
    }

    public DateTime GetDateTimeOffset(uint timestamp)
    {
        // The value is read as seconds since the Unix epoch in UTC and then shifted to the local
        // time zone; 3600 becomes one hour after the epoch, adjusted by the local offset.
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timestamp).ToLocalTime();
    }
}
