/*
 * Scroll row for one mission. UpdateItem caches displayingMissions[index] and binds it into the
 * name, content, progress text and slider, clear and lock markers, receive button, end time and
 * reward icon. The receive button hands the cached model to MissionPage.Receive, running it as a
 * coroutine on this row.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MissionItem : MonoBehaviour, IScrollItem 
{
    [SerializeField]
    private Image _charaImg;

    [SerializeField]
    private Image _itemImg;

    [SerializeField]
    private GameObject _clear;

    [SerializeField]
    private GameObject _lock;

    [SerializeField]
    private Text _name;

    [SerializeField]
    private Text _content;

    [SerializeField]
    private Text _pg;

    [SerializeField]
    private Text _num;

    [SerializeField]
    private Text _dateTime;

    [SerializeField]
    private Slider _slider;

    [SerializeField]
    private Button _receive;

    [SerializeField]
    private MissionPage _missionPage;

    private UserMissionModel _modelCache;

    private void Start()
    {
        // The coroutine is owned by this row's MonoBehaviour, so Unity stops it if the row's
        // GameObject is deactivated or destroyed.
        _receive.OnClickAsObservable()
                .Subscribe(_ => StartCoroutine(_missionPage.Receive(_modelCache)))
                .AddTo(gameObject);
    }

    public void UpdateItem(int index)
    {
        _modelCache = UserDataRepository.Instance.displayingMissions[index];
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_modelCache.ImgPath, ImageSize.UnSpecified, _charaImg).Subscribe();
        _clear.SetActive(_modelCache.IsClear());
        _lock.SetActive(_modelCache.IsNotRelease());
        _name.text = _modelCache.Name;
        _content.text = _modelCache.Content;
        // With ExecNumber 3 and ClearNumber 10 this shows "3/10", and the slider sits at 3 out of
        // 10.
        _pg.text = string.Format("{0}/{1}", _modelCache.ExecNumber, _modelCache.ClearNumber);
        _slider.maxValue = _modelCache.ClearNumber;
        _slider.value = _modelCache.ExecNumber;
        _slider.gameObject.SetActive(_modelCache.IsRunning());
        _receive.gameObject.SetActive(_modelCache.CanReceive());
        // EndDatetime is parsed with the current culture. The display shows the month without a
        // leading zero, a two-digit day and a 24-hour time followed by "まで".
        var time = DateTime.Parse(_modelCache.EndDatetime);
        _dateTime.text = string.Format("{0} まで", time.ToString("M/dd H:mm"));
        // The end time is always formatted, but its parent container is shown only for weekly
        // missions.
        _dateTime.transform.parent.gameObject.SetActive(_modelCache.Type == Mission.Type.Weekly);
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_itemImg, _modelCache.ItemType, _modelCache.ItemId).Subscribe();

        _num.text = string.Format("x{0}", _modelCache.Num);
    }
}
